/*
 * Shared service that shows tutorial dialogs, text, windows and pointing arrows, and locks the UI
 * around them. Each show call records the stage that asked for it. When the player dismisses the
 * dialog (EndTutorialDialog) or the arrow ends (EndArrowAndResume), the helper hides it,
 * re-enables the buttons it disabled, and calls that stage's Resume to advance its steps. To block
 * buttons, it finds every RebornButton, disables the interactable ones not excepted, and remembers
 * them in cachedBtns, so RestoreButtons turns exactly those back on. Panels and the arrow are
 * loaded from Resources once and then reused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class TutorialHelper
{
    public bool blockingButtons = false;
    public Building exception;

    TutorialArrow arrow = null;
    private TutorialPanel[] panels = null;
    /// <summary>
    /// Sized for the two PanelTypes values; LoadPanel uses the enum's integer value as the index.
    /// </summary>
    private int numberOfTutorialDialogPanels = 2;
    private TutorialPanel textPanel = null;

    TutorialConsumableStage stageCaller;

    List<RebornButton> cachedBtns;
    private int lastLoadedPanelIndex = 0;
    private static readonly string SUPPORT_BUTTON_TAG = "FeedbackButton";

    public void ShowTutorialDialog(string _key, Sprite _sprite, TutorialConsumableStage _stageToResume, TutorialPanel.PanelTypes _tutorialPanel = TutorialPanel.PanelTypes.CHARACTER_GENERAL)
    {
        if (Tutorial.Instance != null)
        {
            Tutorial.StartCoroutineTutorial(ShowDialog(_key, _sprite, _stageToResume, _tutorialPanel));
        }
    }

    /// <summary>
    /// Waits until end of frame before loading and showing the panel, so stageCaller is set one
    /// frame after the request.
    /// </summary>
    private IEnumerator ShowDialog(string _key, Sprite _sprite, TutorialConsumableStage _stageToResume, TutorialPanel.PanelTypes _tutorialPanelType = TutorialPanel.PanelTypes.CHARACTER_GENERAL)
    {
        yield return new WaitForEndOfFrame();

        TutorialPanel _panel = LoadPanel(_tutorialPanelType);

        stageCaller = _stageToResume;
        if (_panel != null)
        {
            _panel.gameObject.SetActive(true);
            _panel.Init(_key, _sprite);

            // Only the panel's next button stays usable while the dialog is up.
            BlockAllButtons(_panel.nextButton);
        }
    }

    public void ShowTutorialText(string _key)
    {

        if (textPanel == null)
        {
            // Text uses the same prefab as COMBAT_TEXT dialogs but a separate instance, and sets
            // no stageCaller, so dismissing text resumes nothing.
            textPanel = UnityEngine.Object.Instantiate(Resources.Load<TutorialPanel>("Tutorial/TutorialCombatPanel"));
        }
        textPanel.gameObject.SetActive(true);
        textPanel.Init(_key, null);
    }


    public void ShowTutorialWindow(FENLAREXWindow _window, Sprite _sprite, TutorialConsumableStage _stage)
    {
        TutorialPanel _panel = LoadPanel(TutorialPanel.PanelTypes.CHARACTER_GENERAL);
        _panel.gameObject.SetActive(true);
        _panel.Init(null, _sprite);
        stageCaller = _stage;

        if (MapHud.Instance != null)
        {
            FENLAREXWindow _tutorialWindow = MapHud.Instance.CreateChild<FENLAREXWindow>(_window, ResourceHud.CanvasLayer.WINDOWS);
            _tutorialWindow.Open();
            // Closing the window runs EndTutorialDialog, which hides the panel and resumes the
            // stage recorded above.
            _tutorialWindow.OnClose += delegate()
            {
                GameFSM.tutorialHelper.EndTutorialDialog();
            };
        }
    }

    private TutorialPanel LoadPanel(TutorialPanel.PanelTypes _tutorialPanel)
    {
        int _index = (int)_tutorialPanel;

        if (panels == null)
        {
            panels = new TutorialPanel[numberOfTutorialDialogPanels];
        }

        if (panels[_index] == null)
        {
            switch (_tutorialPanel)
            {
                case TutorialPanel.PanelTypes.CHARACTER_GENERAL:
                    panels[_index] = UnityEngine.Object.Instantiate(Resources.Load<TutorialPanel>("Tutorial/TutorialPanel"));
                    break;
                case TutorialPanel.PanelTypes.COMBAT_TEXT:
                    panels[_index] = UnityEngine.Object.Instantiate(Resources.Load<TutorialPanel>("Tutorial/TutorialCombatPanel"));
                    break;
            }


        }
        // Remembered so that EndTutorialDialog hides the panel shown last.
        lastLoadedPanelIndex = _index;

        return panels[_index];
    }


    public void CleanText()
    {
        if (textPanel != null)
        {
            textPanel.gameObject.SetActive(false);
        }

    }

    public void EndTutorialDialog()
    {
        panels[lastLoadedPanelIndex].gameObject.SetActive(false);


        RestoreButtons();
        if (stageCaller != null)
        {
            stageCaller.Resume();
        }
    }

    /// <summary>
    /// The array keeps its references. Destroyed Unity objects compare equal to null, so LoadPanel
    /// creates new instances on the next request.
    /// </summary>
    public void CleanTutorialDialog()
    {
        if (panels == null)
        {
            return;
        }
        foreach (TutorialPanel _panel in panels)
        {
            if (_panel != null)
            {
                UnityEngine.Object.Destroy(_panel.gameObject);
            }
        }

    }

    public void ShowArrowUI(GameObject _target, RebornButton _button, TutorialConsumableStage _stageToResume = null, float _yOffset = 0)
    {
        if (arrow == null)
        {
            arrow = UnityEngine.Object.Instantiate(Resources.Load<TutorialArrow>("Tutorial/Arrow"));
        }

        stageCaller = _stageToResume;


        arrow.gameObject.SetActive(true);
        // Earlier blocks are undone before blocking again, so cachedBtns lists only the buttons
        // disabled by this call.
        RestoreButtons();
        BlockAllButtons(_button);

        arrow.SetupArrow(_target, _button, _yOffset);

    }
    public void ShowArrowUI(RebornButton _target, TutorialConsumableStage _stageToResume = null, float _yOffset = 0)
    {
        ShowArrowUI(_target.gameObject, _target, _stageToResume, _yOffset);
    }

    public void ShowArrow3D(GameObject _target, TutorialConsumableStage _stageToResume = null, float _yOffset = 0, bool _blockButtons = true)
    {
        if (arrow == null)
        {
            arrow = UnityEngine.Object.Instantiate(Resources.Load<TutorialArrow>("Tutorial/Arrow"));
        }

        stageCaller = _stageToResume;


        arrow.gameObject.SetActive(true);
        if (_blockButtons)
        {
            // The building on the target is stored as exception; GetComponent gives null when
            // there is none.
            exception = _target.GetComponent<Building>();
            BlockAllButtons();
        }
        arrow.StartArrow3D(_target, _yOffset);
    }

    public void EndArrowAndResume(TutorialConsumableStage _stage = null)
    {
        // Does nothing when the arrow is absent or inactive, which also keeps a second call from
        // resuming the stage twice.
        if (arrow != null && arrow.isActiveAndEnabled)
        {
            arrow.StopAllCoroutines();
            arrow.arrow.rectTransform.DOKill(true);
            arrow.gameObject.SetActive(false);
            RestoreButtons();

            // The stage recorded by the show call takes precedence over the argument.
            if (stageCaller != null)
            {
                stageCaller.Resume();
            }
            else if (stageCaller == null && _stage != null)
            {
                _stage.Resume();
            }
        }
    }

    public void BlockUIButtons(params RebornButton[] _exceptions)
    {
        RebornButton[] _allbtns = UnityEngine.Object.FindObjectsOfType<RebornButton>();

        List<RebornButton> _exceptionsClean = new List<RebornButton>();

        _exceptionsClean.AddRange(_exceptions);

        if (cachedBtns == null)
        {
            cachedBtns = new List<RebornButton>();
        }

        // Buttons tagged FeedbackButton are never touched. Excepted buttons are forced
        // interactable but not cached, so RestoreButtons does not undo that.
        foreach (RebornButton _btn in _allbtns)
        {
            if (_btn.CompareTag(SUPPORT_BUTTON_TAG)){
                continue;
            }
            if (!_exceptionsClean.Contains(_btn))
            {
                if (_btn.interactable)
                {
                    _btn.interactable = false;
                    cachedBtns.Add(_btn);
                }
            }
            else
            {
                _btn.interactable = true;
            }
        }
    }

    public void Block3DButtons(params RebornButton[] _exceptions)
    {

        blockingButtons = true;
    }

    public void BlockAllButtons(params RebornButton[] _exceptions)
    {
        RebornButton[] _allbtns = UnityEngine.Object.FindObjectsOfType<RebornButton>();
        List<RebornButton> _exceptionsClean = new List<RebornButton>();
        _exceptionsClean.AddRange(_exceptions);

        blockingButtons = true;


        if (cachedBtns == null)
        {
            cachedBtns = new List<RebornButton>();
        }

        foreach (RebornButton _btn in _allbtns)
        {
            // Only buttons that were interactable are disabled and cached, so RestoreButtons never
            // enables one that was already off; the IgnoreButtonForTutorial tag opts a button out.
            if (!_exceptionsClean.Contains(_btn) && _btn.interactable && !_btn.CompareTag("IgnoreButtonForTutorial"))
            {
                _btn.interactable = false;
                cachedBtns.Add(_btn);
            }
        }
    }

    public void RestoreButtons()
    {
        blockingButtons = false;
        if (cachedBtns != null && cachedBtns.Count > 0)
        {
            foreach (RebornButton _btn in cachedBtns)
            {
                if (_btn != null)
                {
                    _btn.interactable = true;
                }
            }
            // Destroyed buttons are skipped, and the list is cleared so each block is restored
            // only once.
            cachedBtns.Clear();
        }
    }

    /// <summary>
    /// Hides and disables the combat auto button and its toggle, but only when the combat HUD, its
    /// combatState and its autoButton all exist.
    /// </summary>
    public void DisableAutoButton()
    {
        NewCombatHud _combatHud = CombatManager.Instance.GetCombatHud();
        if(_combatHud != null && _combatHud.combatState != null && _combatHud.autoButton != null)
        {
            _combatHud.autoButton.enabled = false;
            _combatHud.combatState.combatToggleForAutoButton.enabled = false;
            _combatHud.autoButton.gameObject.SetActive(false);
            _combatHud.combatState.combatToggleForAutoButton.gameObject.SetActive(false);
        }
    }
}
