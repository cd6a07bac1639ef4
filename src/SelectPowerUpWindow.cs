/*
 * Lists every power-up returned by the manager as a card for the given round index. Open clones
 * the template card once per power-up, starts each clone at zero alpha and runs the appear
 * animation. Close destroys the clones and removes the button handlers, so Open and Close must
 * alternate or the handlers are added twice. A purchase applies the power-up through the manager,
 * refreshes all cards and the coin bar, raises OnPowerUpPurchase, and then reveals the combat
 * button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SelectPowerUpWindow : MonoBehaviour
{
   public event Action<CombatPowerUpManager.PowerUpDefinition> OnPowerUpPurchase;
   public event Action OnCombatButtonClicked;
   
   public PowerUpInfo powerUpInfoTemplate;
   public RebornButton toCombatButton;
   public GameObject swords;
   public AudioClip animationEndSound;

   public FENLAREXResourcesBar hardCoins;
   public RebornButton openShopButton;

   private CombatPowerUpManager.PowerUpDefinition[] powerUps;
   private CombatPowerUpManager powerUpsManager;
   private int roundIndex;

   private List<PowerUpInfo> powerUpInfoCopies = new List<PowerUpInfo>();

   /// <summary>
   /// The window starts hidden; only Open activates it.
   /// </summary>
   private void Awake()
   {
      gameObject.SetActive(false);
   }

   public void Open(CombatPowerUpManager _combatPowerUpsManager, int _roundIndex)
   {
      gameObject.SetActive(true);
      roundIndex = _roundIndex;
      
      powerUpsManager = _combatPowerUpsManager;
      powerUps = _combatPowerUpsManager.GetPowerUps();
      
      toCombatButton.OnClickEvent += ToCombatButton_OnClickEvent;
      openShopButton.OnClickEvent += OpenShopButton_OnClickEvent;
      
      // The template is active only while cloning, so the clones start active. It is hidden again
      // afterwards so that only the copies are seen.
      powerUpInfoTemplate.gameObject.SetActive(true);
      
      for (int i = 0; i < powerUps.Length; i++)
      {
         var _powerUpInfo = Instantiate(powerUpInfoTemplate);
         // Passing false keeps the clone's local position, rotation and scale under the new parent
         // instead of preserving its world position.
         _powerUpInfo.transform.SetParent(powerUpInfoTemplate.transform.parent, false);

         var _powerUp = powerUps[i];
         _powerUpInfo.Initialize(_roundIndex, powerUpsManager, _powerUp, BuyPowerupCallback);
         var _canvasGroup = _powerUpInfo.GetComponent<CanvasGroup>();
         // Alpha starts at 0 so each card stays invisible until PowerUpAppearAnimation fades it
         // in.
         _canvasGroup.alpha = 0;
         
         powerUpInfoCopies.Add(_powerUpInfo);
      }

      powerUpInfoTemplate.gameObject.SetActive(false);

      // The combat button and swords stay hidden until the first purchase.
      ToggleCombatButton(false);
      hardCoins.ManualUpdate(FENLAREXResourcesManager.Instance.GetResource(ResourceTypes.HARD_COIN), true);
      StartCoroutine(PowerUpAppearAnimation());
   }

   public void Close()
   {
       gameObject.SetActive(false);
       
       for (int i = 0; i < powerUpInfoCopies.Count; i++)
       {
           Destroy(powerUpInfoCopies[i].gameObject);
       }
       
       powerUpInfoCopies.Clear();
       
       toCombatButton.OnClickEvent -= ToCombatButton_OnClickEvent;
       openShopButton.OnClickEvent -= OpenShopButton_OnClickEvent;
   }

   private IEnumerator PowerUpAppearAnimation()
   {
       // The move tweens take each card's local position after this wait as their end point.
       yield return new WaitForEndOfFrame();
       
       for (int i = 0; i < powerUpInfoCopies.Count; i++)
       {
           powerUpInfoCopies[i].gameObject.SetActive(true);

           // From() makes each card travel from local Y -200 up to its current position. Card i
           // starts i * 0.15 s later, so the third card (i = 2) starts at 0.3 s and arrives at
           // 0.65 s.
           var _t = powerUpInfoCopies[i].GetComponent<RectTransform>().DOLocalMoveY(-200, 0.35f).From().SetEase(Ease.InCubic).SetDelay(i * 0.15f);
           _t.OnComplete(() =>
           {
               SoundManager.Instance.Play2DSound(animationEndSound, SoundManager.SoundMangerAudiomixers.UI_SIMPLE_NO_LIMIT);
           });

           var _cg = powerUpInfoCopies[i].GetComponent<CanvasGroup>();
           // Each fade starts 0.3 s after that card's move starts. For example, card 2 fades in
           // from 0.6 s to 0.9 s.
           _cg.DOFade(1, 0.3f).SetDelay(0.3f + (i * 0.15f));
       }
    }

    private void BuyPowerupCallback(CombatPowerUpManager.PowerUpDefinition _powerUp)
    {
        // All cards are refreshed afterwards, not only the bought one, so CanApplyPowerUp and
        // IsPowerUpFree are asked again for each of them once the manager has applied this
        // power-up.
        powerUpsManager.ApplyPowerUp(roundIndex, _powerUp);

        for (int i = 0; i < powerUpInfoCopies.Count; i++)
        {
            powerUpInfoCopies[i].Refresh();
        }

        hardCoins.ManualUpdate(FENLAREXResourcesManager.Instance.GetResource(ResourceTypes.HARD_COIN), false);
        
        if (OnPowerUpPurchase != null)
        {
            OnPowerUpPurchase(_powerUp);
        }

        ToggleCombatButton(true);
    }
    
    private void ToggleCombatButton(bool _toggle)
    {
        toCombatButton.gameObject.SetActive(_toggle);
        swords.gameObject.SetActive(_toggle);
    }

    private void ToCombatButton_OnClickEvent(GameObject _source)
    {
        if (OnCombatButtonClicked != null)
        {
            OnCombatButtonClicked();
        }
    }
    
    private void OpenShopButton_OnClickEvent(GameObject _source)
    {
        GladiatorShopWindows.Instance.Open("SelectPowerUpWindow", true);
    }
}
