/*
 * A floating label over a training building that shows a fighter's snapshot and name, and opens
 * when Setup runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class GladiatorThumbnail : GFFUIFloat
{
	public Text gladiatorName;

	public Thumbnail thumbnail;

	public void Setup(TrainingBuilding _building, string _thumbId, string _fighterName, GameObject _obj, string _thumbType)
	{
		thumbnail.TakeSnapshot(_thumbId, _obj, _thumbType);
		gladiatorName.text = _fighterName;
		gladiatorName.ArabicFix();
		Open(_building.transform);
	}
}
