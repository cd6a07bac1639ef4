/*
 * Drives a window that shows one offer as three purchase columns, each initialized with the
 * offer's matching content, in-app id and a per-column key. Open stores the offer, starts a
 * once-a-second countdown if the offer shows its duration, and requests an optional background
 * image. The countdown closes the window when the expiry date passes. Close stops the countdown,
 * closes the columns, then closes either the whole shop or just its offer window depending on
 * where it was opened from, and raises OnCloseWindow.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GameOfferWindowThreeOffersLayout : MonoBehaviour
{
       #region Inspector Variables

       [SerializeField]
       private Text titleText;

       [SerializeField]
       private Text timerText;

       [SerializeField]
       private GameObject timer;

       [SerializeField]
       private Image eventBackground;

       [SerializeField]
       private GameOfferThreeOfferColumn offer1;

       [SerializeField]
       private GameOfferThreeOfferColumn offer2;

       [SerializeField]
       private GameOfferThreeOfferColumn offer3;

       #endregion

       #region Private Variables

       private GameOffer currentOffer;

       [SerializeField]
       private RebornButton closeButton;

       private bool openFromStore;

       #endregion

       #region Events

       public delegate void OnClose();

       public event OnClose OnCloseWindow;

       #endregion

       #region Unity Methods

       /// <summary>
       /// Subscribing on enable and unsubscribing on disable keeps one handler attached across
       /// repeated show and hide.
       /// </summary>
       public void OnEnable()
       {
              closeButton.OnClickEvent += OnCliCkCloseButton;
       }

       public void OnDisable()
       {
              closeButton.OnClickEvent -= OnCliCkCloseButton;
       }

       #endregion

       #region Public Methods

       public void Open(GameOffer _offer, string _titleKey, bool _openFromStore = false)
       {
              gameObject.SetActive(true);

              currentOffer = _offer;
              openFromStore = _openFromStore;
              if (currentOffer.properties.showDuration)
              {
                     timer.SetActive(true);
                     // Calls SetTimer by name at once and then every second until CancelInvoke in
                     // Close, so the string must match the method name.
                     InvokeRepeating("SetTimer", 0f, 1f);
              }
              else
              {
                     timer.SetActive(false);
              }
              titleText.text = RebornLocalization.Get(_titleKey);
              titleText.ArabicFix();
              // Hidden until the download callback supplies a sprite, so an offer without an image
              // path shows no background.
              eventBackground.gameObject.SetActive(false);

              if (!string.IsNullOrEmpty(currentOffer.content.backgroundImagePath))
              {
                     ImageDownloader.Instance.GetImage(currentOffer.content.backgroundImagePath, ImageDonwloaded, true);
              }

              // The third argument joins the offer id and the column number with an underscore,
              // e.g. id X gives X_1, X_2 and X_3 for the three columns.
              offer1.Initialize(_offer.content.offer1, _offer.properties.inApp1Id, string.Format("{0}_{1}", _offer.properties.id, 1), _offer.properties.consumeId, _offer.isStarterPack);
              offer2.Initialize(_offer.content.offer2, _offer.properties.inApp2Id, string.Format("{0}_{1}", _offer.properties.id, 2), _offer.properties.consumeId, _offer.isStarterPack);
              offer3.Initialize(_offer.content.offer3, _offer.properties.inApp3Id, string.Format("{0}_{1}", _offer.properties.id, 3), _offer.properties.consumeId, _offer.isStarterPack);
       }

       public void Close(bool _withAnimation = true)
       {
              gameObject.SetActive(false);
              CancelInvoke("SetTimer");

              offer1.Close();
              offer2.Close();
              offer3.Close();

              // Opened outside the store, closing also closes the shop window; opened from the
              // store, only its offer window closes, and only if a shop instance exists.
              if (!openFromStore)
                     GladiatorShopWindows.Instance.Close();
              else if (GladiatorShopWindows.Instance != null)
                     GladiatorShopWindows.Instance.CloseOfferWindow();

              if (OnCloseWindow != null)
                     OnCloseWindow();
       }

       #endregion

       #region Private Methods

       private void ImageDonwloaded(Texture2D _image)
       {
              // The download may finish after the window is destroyed or hidden; Unity's
              // overloaded == makes this == null true for a destroyed object, so the image is
              // ignored in either case.
              if (this == null || !gameObject.activeInHierarchy)
                     return;

              // Uses the whole texture with a centered pivot.
              Sprite generatedSpr = Sprite.Create(_image, new Rect(0, 0, _image.width, _image.height), new Vector2(0.5f, 0.5f));

              if (generatedSpr != null)
              {
                     eventBackground.gameObject.SetActive(true);
                     eventBackground.sprite = generatedSpr;
              }
       }

       private void SetTimer()
       {
              DateTime currentTime = TimeManager.Instance.GetServerTime();
              // Remaining time is measured against server time, not device time; once it reaches
              // zero or less, Close runs and cancels this repeating call.
              TimeSpan timeLeft = currentOffer.properties.expireDate - currentTime;

              if (timeLeft.TotalSeconds > 0)
              {
                     timerText.text = Reborn.TaskManaging.Task<ResourceTypes>.GetSpecialFormatedTime((float)timeLeft.TotalSeconds);
              }
              else
              {
                     Close();
              }
       }

       #endregion

       #region private Callback Methods

       private void OnCliCkCloseButton(GameObject _source)
       {
              Close();
       }

       #endregion
}
