/*
 * Opens and closes a panel by playing the Animator's "Open" or "Close" state, with a flag tracking
 * which was last played.
 */
using UnityEngine;

public class TableDetailsPanel : MonoBehaviour {

	public Animator animController;

	private bool open = false;

	void ClosePanel()
	{
		animController.Play ("Close");
		open = false;
	}

	public void ToggelPanel()
	{
		if (open)
		{
			animController.Play ("Close");

			open = false;
		}
		else
		{
			animController.Play ("Open");

			open = true;
		}
	}

	public void ShowTableDetails()
	{
		// Activates the object first, so the Open state can play.
		if (!gameObject.activeSelf)
			gameObject.SetActive (true);
		animController.Play ("Open");
		open = true;
	}

}
