/*
 * Builds the artifact popup by adding a rune hub to the header and creating an ArtifactView, then
 * passes refresh and element lookups through to that view.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense {
	public class ArtifactScene : BigPopUpScene {
		public ArtifactView artifactView;

		protected override Transform createContentView(Transform pContentHub, PopUpHeader pPopUpHeader) {
			pPopUpHeader.addRuneHub();
			// The serialized prefab reference is overwritten with the spawned instance, so every
			// accessor below works only after this method has run.
			artifactView = UIHelper.instantiate<ArtifactView>(artifactView, pContentHub);
			artifactView.create(this);
			return artifactView.transform;
		}

		public void refresh() {
			artifactView.refresh();
		}

		public Button getPrestigeButton() {
			return artifactView.buttonReset;
		}

		public Transform getResetDetailPanel() {
			return artifactView.getResetDetailPanel().transform;
		}

		public Button getResetButton() {
			return artifactView.getResetDetailPanel().getResetButton();
		}

		internal ArtifactCard getFirstArtifactCard() {
			return artifactView.getFistArtifactCard();
		}

		internal ArtifactInfoBoard getArtifactInfoBoard() {
			return artifactView.artifactInfoBoard;
		}
	}
}
