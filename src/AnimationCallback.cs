/*
 * Relays animation events to whatever handler is assigned to eventCallback, passing the event's
 * string parameter along with this GameObject.
 */
using UnityEngine;

public class AnimationCallback : MonoBehaviour
{
    public System.Action<string, GameObject> eventCallback;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void OnAnimationEvent(string param)
    {
        // With no handler assigned, the event is dropped instead of throwing.
        if (eventCallback != null)
        {
            eventCallback(param, gameObject);
        }
    } 
}
