/*
 * Floats confirm and cancel buttons under a building being placed. Setup is ignored while already
 * opened; otherwise it stores the actions, applies the building's bottom offset, opens and
 * subscribes. A null okAction hides the OK button. Either click runs its action and then Close,
 * which clears opened and removes both subscriptions.
 */
using System;
using UnityEngine;

public class PlaceBuildingsButtons : GFFUIFloat
{
    public RebornButton okButton;

    public RebornButton noButton;

    Building myBuilding;
    Action okAction;
    Action noAction;
    bool opened;

    protected override void Awake()
    {
        base.Awake();
        // myRectTransform is assigned after base.Awake, and the buttons start hidden.
        myRectTransform = GetComponent<RectTransform>();
        gameObject.SetActive(false);
    }

    public void Setup(Building _target, Action _okAction, Action _noAction)
    {
        if (opened == false)
        {
            opened = true;
            myBuilding = _target;
            // The offset is applied before Open so the first placement uses it.
            offset3D = _target.selectedButtonsBottomOffset;
            Open(_target.transform);
            okAction = _okAction;
            noAction = _noAction;

            noButton.OnClickEvent += NoButton;
            if (okAction == null)
            {
                okButton.gameObject.SetActive(false);
            }
            else
            {
                okButton.gameObject.SetActive(true);
                okButton.OnClickEvent += OKButton;
            }
            
        }
    }

    public override void Close()
    {
        if (opened)
        {
            opened = false;
            gameObject.SetActive(false);
            // Removing OKButton when it was never added, with a null okAction, has no effect.
            okButton.OnClickEvent -= OKButton;
            noButton.OnClickEvent -= NoButton;
        }
    }

    public void OKButton(GameObject _source)
    {
        // The action runs before Close; noAction is called without a null check.
        okAction();
        Close();
    }

    public void NoButton(GameObject _source)
    {
        noAction();
        Close();
    }
}
