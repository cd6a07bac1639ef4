/*
 * Floats a button over a CityObstacle that opens a buy window for the obstacle's cost and removes
 * the obstacle once payment succeeds.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObstacleSelectedButtons : GFFUIFloat
{
    public string buyTitleKey;
    public string buyMessageKey;
    public Image resourceIcon;

    RebornButton btn;

    CityObstacle obstacle;

    protected override void Awake()
    {
        // btn is fetched in Awake, before OnEnable subscribes to it.
        btn = GetComponent<RebornButton>();
        base.Awake();
    }

    void OnEnable()
    {
        // The click handler is attached only while the component is enabled.
        btn.OnClickEvent += RemoveObstacleHandler;
    }

    void OnDisable()
    {
        btn.OnClickEvent -= RemoveObstacleHandler;
    }

    public override void Open(Transform _obstacle)
    {
        base.Open(_obstacle);
      
        // base.Open runs even for null, after which the button is closed.
        if (_obstacle == null)
        {
            Close();
        }
        else
        {
            gameObject.SetActive(true);
            obstacle = _obstacle.GetComponent<CityObstacle>();
        }
    }
    
    public override void Close()
    {
        gameObject.SetActive(false);
    }

    public void RemoveObstacleHandler(GameObject _source)
    {
        // The cost shown and charged is read from the obstacle captured in Open.
        FENLAREXBuySellWindow.Instance.Open(RebornLocalization.Get(buyTitleKey), RebornLocalization.Get(buyMessageKey),"Remove Obstacle", obstacle.cost, BoughAction,true);
    }

    void BoughAction(bool _paid, int _hardCoins)
    {
        if (_paid)
        {
            // The hard-coin amount reported by the buy window is passed on to RemoveObstacle.
            CityManager.Instance.RemoveObstacle(obstacle, _hardCoins );
            Close();
        }
    }
}
