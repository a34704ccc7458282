/*
 * Applies a per-minute resource rate to the ResourceManager at fixed intervals, and keeps a static
 * registry of enabled modifiers so their rates can be summed. Update accumulates time while
 * active; after m_delay seconds, UpdateChangeResource adds the part of the rate that belongs to
 * that interval. Subclasses override active and UpdateChangeResource to add their own conditions.
 * The effective rate is the base rate scaled by the bonus.
 */
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

public class ResourceModifier : MonoBehaviour
{
    [SerializeField]
    private ResourceType m_resourceType;

    [SerializeField]
    private ResourceSourceCategory m_sourceCatergory;

    [SerializeField]
    private bool m_active = true;

    [SerializeField]
    protected float m_baseAmmountPerMinute;

    [SerializeField]
    protected float m_bonus;

    [Space(20f), SerializeField]
    private float m_delay = 1f;

    private float m_time;

    /// <summary>
    /// Shared by every instance: entries are added in OnEnable and removed in OnDisable, so
    /// overrides of either must call base.
    /// </summary>
    private static List<ResourceModifier> allModifiers = new List<ResourceModifier>();

    protected virtual void OnEnable()
    {
        allModifiers.Add(this);
    }

    protected virtual void OnDisable()
    {
        allModifiers.Remove(this);
    }

    private void Update()
    {
        if (active)
        {
            m_time += Time.deltaTime;

            // Strictly greater: with m_delay 1 the tick fires on the first frame past one second,
            // and the reset drops any time over the delay.
            if (m_time > m_delay)
                UpdateChangeResource();
        }
        else
            m_time = 0f;
    }

    protected virtual bool UpdateChangeResource()
    {
        m_time = 0f;

        // Amount for one interval: a delay of 1 and a rate of 30 per minute give 0.5.
        float ammount = m_delay / 60f * ammountPerMinute;

        bool changeResource = ammountPerMinute > 0f;

        // A drain applies only if the stock covers all of it, so a stock of 0.3 against a 0.5
        // drain skips the tick; a zero rate never changes anything.
        if (ammountPerMinute < 0f && ResourceManager.instance.GetResource(m_resourceType) >= Mathf.Abs(ammount))
            changeResource = true;

        if (changeResource)
        {
            ResourceManager.instance.ChangeResource(m_resourceType, ammount, true);
            return true;
        }
        else
            return false;
    }

    public ResourceType resourceType
    {
        get
        {
            return m_resourceType;
        }
    }

    public ResourceSourceCategory sourceCategory
    {
        get
        {
            return m_sourceCatergory;
        }
    }

    public float ammountPerMinute
    {
        get
        {
            // Bonus is a fraction: base 10 with bonus 0.2 gives 12.
            return m_baseAmmountPerMinute * (1f + m_bonus);
        }
    }

    public float bonus
    {
        get
        {
            return m_bonus;
        }

        set
        {
            m_bonus = value;
        }
    }

    public virtual bool active
    {
        get
        {
            return m_active;
        }

        set
        {
            m_active = value;
        }
    }

    /// <summary>
    /// Sums the rates of active modifiers that match both the resource type and the source
    /// category.
    /// </summary>
    public static float GetModificationsAmmount(ResourceType type, ResourceSourceCategory sourceCategory)
    {
        float ammount = 0f;

        foreach(ResourceModifier mod in allModifiers)
        {
            if (mod.active && mod.resourceType == type && mod.sourceCategory == sourceCategory)
                ammount += mod.ammountPerMinute;
        }

        return ammount;
    }

    public static float GetModificationsAmmount(ResourceType type, bool positive)
    {
        float ammount = 0f;

        foreach (ResourceModifier mod in allModifiers)
        {
            if (mod.active && mod.resourceType == type)
            {
                // Zero rates pass both filters and add nothing; positive true sums only
                // non-negative rates, and false sums only non-positive ones.
                if ((mod.ammountPerMinute < 0f && positive))
                    continue;
                else if (mod.ammountPerMinute > 0f && positive == false)
                    continue;
                else
                    ammount += mod.ammountPerMinute;
            }
        }

        return ammount;
    }
}
