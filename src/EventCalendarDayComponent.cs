using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A day cell of the events calendar: the day number, coloured by month (previous, shown, next).
/// </summary>
public class EventCalendarDayComponent : MonoBehaviour
{
    public Text dayLabel;
    public Image background;

    public void ConfigureDay(DateTime _day)
    {
        this.dayLabel.text = _day.Day.ToString();
    }

    public void SetColor(Color _color)
    {
        if (this.background != null)
        {
            this.background.color = _color;
        }
        else
        {
            this.dayLabel.color = _color;
        }
    }
}
