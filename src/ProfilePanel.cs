/*
 * Each toggle flips the open flag and plays the matching open or close animation state.
 */
using UnityEngine;

public class ProfilePanel : MonoBehaviour {

	private bool open = false;
	public Animator anim;

	void ToggleProfilePanel() {

		if(open) {
			open = false;

			anim.Play("CloseProfilePanel");

		} else {
			open = true;

			anim.Play("OpenProfilePanel");

		}
	}
}
