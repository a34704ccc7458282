/*
 * Contract for objects that can be highlighted, selected, deselected and told to act.
 */
using UnityEngine;

public interface ISelectable
{
    void Highlight(bool val);
    void Select();
    void Deselect();
    bool DoAction();
    bool IsCanBeSelected();
}
