/*
 * Fills a statue-offer window from the offer passed to Open. After the base class sets up the
 * offer, the highlighted items and the central statue are filled from offerContent. Then one of
 * two panels is shown: the scrolling content list when the offer's layout is Statue, or a single
 * highlighted booster otherwise. Finally the savings line is written, and Close shuts the base
 * window and all three sub-panels, including whichever one Open left hidden.
 */
using UnityEngine;
using UnityEngine.UI;



public class GameOfferWindowStatueLayout : GameOfferWindowLayoutBase
{
       #region Constants And Statics

       private const string SAVE_PERCENTAJE_KEY = "STARTER_PACK_SAVE_PERCENTAJE";

       #endregion

       #region Fields And Getters

       [SerializeField]
       private GameOfferHighlightedStatueWindowItems highlighteditems;

       [SerializeField]
       private GameOfferWindowHighlightedStatueCentralStatue highlightedStatue;

       [SerializeField]
       private GameOfferWindowContentWithScroll content;

       [SerializeField]
       private GameOfferHighlightedStatueWindowBooster highlightedBooster;

       [SerializeField]
       private Text savingPercentageText;

       #endregion

       #region UnityMethods

       public void Open(GameOffer _offer, string _titleKey, bool _openFromStore)
       {
              // Runs before anything below reads offerContent, currentOffer and itemsShown, which
              // this class uses but does not declare.
              base.Open(_offer, _titleKey, _openFromStore);

              highlighteditems.Initialize(offerContent);
              // The central statue is the entry of guaranteeStatues at the index the helper
              // returns, so that index must lie inside the list.
              highlightedStatue.Initialize(offerContent.guaranteeStatues[GetBetterStatueIndexAndAddedToProcessList()]);
              if (currentOffer.content.windowLayout == BaseCore.Offer.GameOffer.GameOfferWindowLayout.Statue)
              {
                     content.gameObject.SetActive(true);
                     highlightedBooster.gameObject.SetActive(false);
                     // A fresh info is built holding only these seven fields of offerContent, so
                     // any other field is left at the new object's defaults in what the scroll
                     // content receives.
                     ChestReward.ChestRewardInfo tmpOfferContent = new ChestReward.ChestRewardInfo();
                     tmpOfferContent.guaranteeForgeStone = offerContent.guaranteeForgeStone;
                     tmpOfferContent.guaranteeResources = offerContent.guaranteeResources;
                     tmpOfferContent.fixedItems = offerContent.fixedItems;
                     tmpOfferContent.guaranteeStatues = offerContent.guaranteeStatues;
                     tmpOfferContent.hardCoinsContent = offerContent.hardCoinsContent;
                     tmpOfferContent.guaranteeConsumables = offerContent.guaranteeConsumables;
                     tmpOfferContent.guaranteeBoosters = offerContent.guaranteeBoosters;
                     content.Initialize(tmpOfferContent, itemsShown);
              }
              else
              {
                     highlightedBooster.gameObject.SetActive(true);
                     content.gameObject.SetActive(false);
                     // In the booster layout the panel gets only the hard coins and the one
                     // booster the helper picks from offerContent.guaranteeBoosters.
                     ChestReward.ChestRewardInfo tmpOfferContent = new ChestReward.ChestRewardInfo();
                     tmpOfferContent.hardCoinsContent = offerContent.hardCoinsContent;
                     tmpOfferContent.guaranteeBoosters.Add(GetBetterBoosterAndRemoveFromList(offerContent.guaranteeBoosters));
                     highlightedBooster.Initialize(tmpOfferContent);
              }

              // The [VALUE] placeholder in the localized text is replaced with the savings
              // percentage as text, e.g. 30 puts the string 30 in its place.
              savingPercentageText.text = RebornLocalization.GetAndReplace(SAVE_PERCENTAJE_KEY, "[VALUE]", currentOffer.content.percentageOfSavings.ToString());
              savingPercentageText.ArabicFix();
       }

       public override void Close(bool _withAnimation = true)
       {
              base.Close();

              highlighteditems.Close();
              content.Close();
              highlightedBooster.Close();
       }

       #endregion

}
