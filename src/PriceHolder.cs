/*
 * Exposes a price set in the Inspector as a read-only property.
 */
using UnityEngine;

public class PriceHolder : MonoBehaviour
{
    [SerializeField]
    PriceData m_price;

    public PriceData price => m_price;

}
