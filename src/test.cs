/*
 * Brings whichever panel is passed to sendTop in front of its sibling panels.
 */
using UnityEngine;
using UnityEngine.UI;

public class test : MonoBehaviour
{
    public RectTransform allprize;
    public RectTransform evoucher;
    public RectTransform tosend;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void sendTop(RectTransform panel) 
    {
        // Unity UI draws later siblings over earlier ones, so moving this panel to the last
        // position shows it on top.
        panel.SetAsLastSibling();
    }
}
