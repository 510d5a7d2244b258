using UnityEngine;

//attach this component to indicate that a gameobject is new.  it will remove itself over time
//this was made for the prize collection display but despite the name, it has no specific dependency on it
public class IsNew : MonoBehaviour 
{
    float time_object_is_new_for = 5; //how long does it last?

    private void Awake()
    {
       // The delayed Destroy removes only this component after 5 seconds, not the GameObject.
       Destroy(this, time_object_is_new_for );
    }
}
