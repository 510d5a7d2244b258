/*
 * For Pro builds, moves the main camera and puzzle into a Pro layout once at Start, then destroys
 * its own GameObject in every build.
 */
using UnityEngine;

public class ConvertToPro : MonoBehaviour
{
    [SerializeField] GameObject menus;
    [SerializeField] GameObject cdPuzzle;
    [SerializeField] GameObject m_coin_drop_limiter;

	void Awake () 
    {
	}

    void Start()
    {
        if (Platforms.isPro)
        {
            Transform t = m_coin_drop_limiter.transform.parent;

            m_coin_drop_limiter.transform.parent = null;
            // Parenting menus to the camera makes them follow the new camera position; unparenting
            // afterwards keeps that world position.
            menus.transform.parent = Camera.main.transform;
            Camera.main.transform.localPosition = new Vector3(0, 2.653459f, -3.220027f);
            menus.transform.parent = null;
            m_coin_drop_limiter.transform.parent = t;

            TransformUtil.set_y_pos(cdPuzzle.transform, -1.287083f);
            Vector3 s = cdPuzzle.transform.localScale;
            s.y = 15.4f;
            cdPuzzle.transform.localScale = s;
        }
        Destroy(gameObject);
    }
}
