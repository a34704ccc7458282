using UnityEngine;

/// <summary>
/// Only holds a reference to the archer; has no behaviour.
/// </summary>
public class SimpleArcherBow : MonoBehaviour
{
    public Agent m_archer;

    // Start is called before the first frame update
    void Start(){
        
    }

    // Update is called once per frame
    void Update(){
        
    }
}
