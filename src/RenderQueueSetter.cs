/*
 * Once on Start, sets the material's render queue to the configured value, or logs an error if
 * there is no renderer or material.
 */
using UnityEngine;



public class RenderQueueSetter : MonoBehaviour
{
    [SerializeField]
    private int m_my_renderqueue = 2000;

	
	void Start()
    {
        if(renderer && renderer.material)
        {
            renderer.material.renderQueue = m_my_renderqueue;
        }
        else
        {
            Debug.LogError(gameObject.name + " no renderer or material to set renderqueue");
        }
	}
}
