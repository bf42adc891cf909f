/*
 * Menu screen on the animated base; its constructor turns off input offering and UI customization.
 */
using Microsoft.Xna.Framework;
using Yargis.Components;
using XEL;
using XEL.GUI;
using XEL.GUI.Controls;

namespace Yargis.GUI.Screens {
	public class MenuScreen : AnimatedScreen {

		public Player ActivePlayer;

		public MenuScreen(){
			OfferInput = false;
			CustomizableUI = false;
		}
	}
}
