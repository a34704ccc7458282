/*
 * Timed buff with a type and multiplier; the owner calls Update each frame to count time down, and
 * IsEnd is true once it reaches zero, at once for a time of 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class Buff {
    private BuffType m_type;
    private float m_buffMult = 1;
    private float m_buffTime = 1;
    public Buff(BuffType type, float mult, float time) {
        m_type = type;
        m_buffMult = mult;
        m_buffTime = time;
    }

    public void Update() {
        m_buffTime -= Time.deltaTime;
    }

    public bool IsEnd() {
        return m_buffTime <= 0;
    }

    public BuffType type {
        get {
            return m_type;
        }
    }

    public float buffMult {
        get {
            return m_buffMult;
        }
    }
}
