/*
 * Sets the rate to worker count times the current tax, so 12 workers at a tax of 2 give 24 per
 * minute. It recomputes whenever the tax or the worker count changes; until either event fires,
 * the serialized base rate applies.
 */
using UnityEngine;

public class TaxManagerResourceModifier : ResourceModifier
{
    private void Start()
    {
        GetComponent<TaxManager>().onTaxChanged += OnTaxChanged;

        WorkerManager.instance.onWorkerCountChanged += OnWorkerChanged;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        GetComponent<TaxManager>().onTaxChanged -= OnTaxChanged;

        WorkerManager.instance.onWorkerCountChanged -= OnWorkerChanged;
    }

    private void OnWorkerChanged()
    {
        ChangeBaseAmmount();
    }

    private void OnTaxChanged(Tax newTax)
    {
        ChangeBaseAmmount();
    }

    private void ChangeBaseAmmount()
    {
        // Reads the tax from the TaxManager singleton rather than from the event's argument.
        m_baseAmmountPerMinute = WorkerManager.instance.workerCount * TaxManager.instance.currentTax.tax;
    }
}
