/*
 * Writes the local time at Start into its TMP_Text, formatted as year-month-day with a 12-hour
 * clock.
 */
using UnityEngine;
using TMPro;
using System;

public class date_get : MonoBehaviour
{
    public DateTime m_date;
    public TMP_Text m_text;
    void Start()
    {
        m_date = DateTime.Now;
        GetComponent<TMP_Text>().text = m_date.ToString("yyyy-MM-dd hh:mm:ss");
    }
}
