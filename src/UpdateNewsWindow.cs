/*
 * A news window that opens automatically once for each id. The last instance to run Awake becomes
 * the static instance.
 */
using UnityEngine;
using DG.Tweening;

public class UpdateNewsWindow : FENLAREXWindow
{
	public RectTransform content;
	public RebornButton moreInfo;
	public string moreInfoUrl;
	public string id = string.Empty;
	private static UpdateNewsWindow instance;

	protected override void Awake()
	{
		base.Awake ();
		instance = this;
	}

	public static void OpenAutomaticallyIfNeeded()
	{
		if(instance == null)
			return;

		// The id is saved before opening, so the window shows once per id; giving the window a new
		// id makes it open again.
		if(GameFSM.userSaveGame.currentUpdateNewsWindowId != instance.id)
		{
			GameFSM.userSaveGame.currentUpdateNewsWindowId = instance.id;
			instance.Open();
		}
	}

	public override void Open()
	{
		base.Open();
		// From() makes the content start 1000 units below and slide up into place over 0.8 s.
		content.DOLocalMove(Vector3.down * 1000, 0.8f).From();
		// The click handler is added on each Open and removed in Close.
		moreInfo.OnClickEvent += MoreInfo_OnClickEvent;
	}

	public override void Close(bool _withAnimation)
	{
		base.Close(_withAnimation);
		moreInfo.OnClickEvent -= MoreInfo_OnClickEvent;
	}

	void MoreInfo_OnClickEvent (GameObject _source)
	{
		Application.OpenURL(moreInfoUrl);
	}
}
