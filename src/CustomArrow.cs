/*
 * An up or down arrow that pages the nearest OptionsTabMenu when clicked, but only while mouse
 * input is active and such a menu exists on this object or above it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CustomArrow : UIBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    public enum ArrowDirection
    {
        UP,
        DOWN
    }

    public ArrowDirection Direction;
    public Image Image;
    [HideInInspector] public OptionsTabMenu Parent;

    protected override void Awake()
    {
        // Any Image or Parent assigned in the Inspector is replaced here by components found on
        // this object and its ancestors.
        Image = GetComponent<Image>();
        Parent = GetComponentInParent<OptionsTabMenu>();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!MenuHelpers.IsMouseActive)
            return;

        if (Parent == null)
            return;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!MenuHelpers.IsMouseActive)
            return;

        if (Parent == null)
            return;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!MenuHelpers.IsMouseActive)
            return;

        if (Parent == null)
            return;

        // UP pages back and DOWN pages forward.
        switch (Direction)
        {
            case ArrowDirection.UP:
                Parent.ScrollToPreviousPage();
                break;
            case ArrowDirection.DOWN:
                Parent.ScrollToNextPage();
                break;
        }
    }
}
