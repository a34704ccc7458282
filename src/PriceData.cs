/*
 * Asset storing gold, wood and stone amounts, editable in the inspector but read-only to code.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "price data", menuName = "Data/Price data")]
public class PriceData : ScriptableObject {
    [SerializeField] float m_gold;
    [SerializeField] float m_wood;
    [SerializeField] float m_stone;

    public float gold { get { return m_gold; } }
    public float wood { get { return m_wood; } }
    public float stone { get { return m_stone; } }
}
