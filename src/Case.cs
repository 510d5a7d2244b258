/*
 * One selectable outcome of a CaseStudy: its saved id, roll weight and reported parameter pair.
 */
using UnityEngine;

public class Case : MonoBehaviour
{
    [SerializeField]
    public int m_playerpref_id;

    [SerializeField]
    public int m_proc_chance;

    [SerializeField]
    public string m_parameter_name = string.Empty;

    [SerializeField]
    public string m_parameter_value = string.Empty;
}
