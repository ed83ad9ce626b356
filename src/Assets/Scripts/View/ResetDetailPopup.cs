/*
 * Panel that lists adventure notes and has a confirm button that runs prestige and hides the
 * artifact view. initialize forces the plain panel type and adds the prefab to the note list. show
 * frees the notes, then obtains one per line from the first entry's object under the grid, filling
 * it with the line's index and data.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;
using System.Collections.Generic;
using UnityEngine.Events;

namespace IdleDefense
{
	public class ResetDetailPopup : BasePanel
	{
		[SerializeField]
		AdventureInfoNote mNotePrefab;
		[SerializeField]
		Transform	mNotesGrid;
		[SerializeField]
		Button		mBtnConfirm;

		List<AdventureInfoNote> mNotes = new List<AdventureInfoNote>();

		ArtifactView mArtifactView;

		public override void initialize ()
		{
			base.initialize ();
			mType = BasePanel.Type.Panel;
			mNotes.Add(mNotePrefab);
			mNotes.free();
			mBtnConfirm.onClick.AddListener(btnConfirm_Pressed);
		}

		public void setArtifactView(ArtifactView pArtifactView)
		{
			mArtifactView = pArtifactView;
		}

		public void show (List<AdventureInfoLine> lines)
		{
			showPanel ();
			mNotes.free ();
			for (int i = 0; i < lines.Count; ++i) {
				var note = mNotes.obtain (mNotes [0].gameObject, mNotesGrid);
				note.setInfo (i, lines [i]);
				note.SetActive (true).transform.Reset ();
			}
		}


		public override void hidePanel ()
		{
			// Skips the base popup check and calls onDidHide directly, which deactivates the
			// panel.
			onDidHide ();
		}

		void btnConfirm_Pressed ()
		{
			GameManager.instance.prestige ();
			// mArtifactView must be set through setArtifactView before confirm is pressed.
			mArtifactView.hideScene ();
		}
		internal Button getResetButton ()
		{
			return mBtnConfirm;
		}

		public class AdventureInfoLine
		{
			public string description;	
			public string note;
			public Sprite icon;
		}
	}
}
