/*
 * On IPHONE4S only, scales the sibling TextMesh character size by the factor (halving it by
 * default) and then removes this component.
 */
using UnityEngine;



public class ScaleTextMeshCharacterSize : MonoBehaviour
{
    [SerializeField]
    private float scale_factor = 0.5f;


    void Start()
    {
        if (Platforms.platform == Platform.IPHONE4S)
        {
            var tmeshcmp = gameObject.GetComponent<TextMesh>();
            if (tmeshcmp)
            {
                tmeshcmp.characterSize *= scale_factor;
            }

            Destroy(this);
        }
    }
}
