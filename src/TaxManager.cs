/*
 * Holds the configured taxes and the one in force. It keeps the TAX mood in ResourceManager equal
 * to the worker count times the current tax's mood penalty. Switching the tax or a change in
 * worker count re-applies that penalty. Init must run after the WorkerManager instance exists,
 * because it subscribes to that instance's worker count.
 */
using System.Collections.Generic;
using UnityEngine;

public class TaxManager : MonoBehaviour
{
    public delegate void OnTaxChanged(Tax newTax);
    public event OnTaxChanged onTaxChanged;
    
    [SpaceAttribute(10)]
    [SerializeField]
    private List<Tax> m_taxes = new List<Tax>();
    
    private static TaxManager m_instance;
    private Tax m_currentTax;

    private float m_prevPenalty;
    private void Start()
    {
        m_instance = this;
    }

    private void OnDestroy()
    {
        WorkerManager.instance.onWorkerCountChanged -= OnWorkerChanged;
    }

    public void Init()
    {
        if(!Game.IN_SAVE_LOAD_GAME)
        {
            // A new game starts with no tax; when a save loads, Load sets the tax instead.
            if(m_currentTax == null)
            {
                SetTax(TaxType.NONE);
            }
        }

        WorkerManager.instance.onWorkerCountChanged += OnWorkerChanged;
    }

    public void SetTax(TaxType taxType)
    {
        // Choosing the tax already in force changes nothing and raises no event.
        if(m_currentTax == null || m_currentTax.type != taxType)
        {
            // Every type passed here must be in m_taxes, because Find returns null otherwise.
            m_currentTax = m_taxes.Find(x=>x.type == taxType);
            onTaxChanged?.Invoke(m_currentTax);
            SetMood();
        }
    }

    public float GetTax(TaxType type)
    {
        return m_taxes.Find(x=>x.type == type).tax;
    }

    public float GetMoodPenalty(TaxType type)
    {
        return m_taxes.Find(x=>x.type == type).moodPenalty;
    }

    private void OnWorkerChanged()
    {
        SetMood();
    }

    private void SetMood()
    {
        // Gives back the previous penalty before taking the new one. Example: penalty 0.5 with 4
        // workers holds 2; a fifth worker returns 2 and takes 2.5.
        ResourceManager.instance.AddMood(m_prevPenalty, MoodType.TAX);
        ResourceManager.instance.RemoveMood(currentMoodPenalty, MoodType.TAX);
        m_prevPenalty = currentMoodPenalty;
    }

    public void Load(TaxManagerSave save)
    {
        if(save != null)
        {
            SetTax((TaxType)save.m_taxType);
        }
        else
        {
            SetTax(TaxType.NONE);
        }
    }

    public TaxManagerSave save
    {
        get{
            TaxManagerSave save = new TaxManagerSave();
            save.m_taxType = (int)m_currentTax.type;
            return save;
        }
    }
    
    public float currentMoodPenalty
    {
        get
        {
            return WorkerManager.instance.workerCount * m_currentTax.moodPenalty;
        }
    }
    
    public Tax currentTax
    {
        get
        {
            return m_currentTax;
        }
    }
    
    public static TaxManager instance
    {
        get
        {
            return m_instance;
        }
    }    
}
