using UnityEngine;

/// <summary>
/// Forwards trebuchet animation events; calls are skipped when no parent trebuchet exists.
/// </summary>
public class TowerTrebuchetAnim : MonoBehaviour
{
    TowerTrebuchet m_trebuchet;
    

    // Start is called before the first frame update
    void Start(){
        m_trebuchet = GetComponentInParent<TowerTrebuchet>();
    }

    public void Shot(){
        m_trebuchet?.Shot();
    }
    public void IdleAnim(){
        m_trebuchet?.IdleAnim();
    }
}
