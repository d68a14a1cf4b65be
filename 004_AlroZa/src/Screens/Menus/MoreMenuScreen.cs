/*
 * Builds a titled menu whose entries each push another screen onto ScreenManager when selected.
 * The constructor creates each entry, wires its Selected handler, and adds other games, help,
 * options and credits to MenuEntries in that order.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using AlroZa;
using ScreenManagement;

namespace AlroZa.Screens.Menus
{
	/// <summary>
	/// Secondary menu leading to other games, help, options and credits
	/// </summary>
	class MoreMenuScreen : FancyMenuScreen
	{
		public MoreMenuScreen()
			: base("More Menu")
		{
			TitleColor = Constants.MenuTitleColor;

			FancyMenuEntry otherGamesMenuEntry = new FancyMenuEntry(this, "Other Games");
			FancyMenuEntry controlsMenuEntry = new FancyMenuEntry(this, "View Help");
			FancyMenuEntry optionsMenuEntry = new FancyMenuEntry(this, "Options");
			FancyMenuEntry creditsMenuEntry = new FancyMenuEntry(this, "Credits");
			FancyMenuEntry redeemCode = new FancyMenuEntry(this, "Redeem Code");
			
			otherGamesMenuEntry.Selected += OtherGamesMenuEntrySelected;
			controlsMenuEntry.Selected += ControlsMenuEntrySelected;
			optionsMenuEntry.Selected += OptionsMenuEntrySelected;
			creditsMenuEntry.Selected += CreditsMenuEntrySelected;
			redeemCode.Selected += RedeemCodeMenuEntrySelected;

			// The order of these Add calls sets the order in which the entries are listed.
			MenuEntries.Add(otherGamesMenuEntry);			
			MenuEntries.Add(controlsMenuEntry);
			MenuEntries.Add(optionsMenuEntry);
			MenuEntries.Add(creditsMenuEntry);
		
		}
		
		void OptionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
		{
			var menuEntry = (MenuEntry)sender;			
			ScreenManager.AddScreen(new OptionsMenuScreen(), ControllingPlayer);
		}
		
		void ControlsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
		{			
			// Help opens for e.PlayerIndex, the player who made the selection, while the other
			// handlers pass ControllingPlayer.
			ScreenManager.AddScreen(new HelpScreen(HelpScreen.Mode.Normal), e.PlayerIndex);
			
		}
		
		void OtherGamesMenuEntrySelected(object sender, PlayerIndexEventArgs e)
		{			
			ScreenManager.AddScreen(new OtherGamesScreen(), ControllingPlayer);			
		}
		
		void CreditsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
		{		
			var menuEntry = (MenuEntry)sender;
			ScreenManager.AddScreen(new CreditsScreen(), ControllingPlayer);			
		}
	
		void RedeemCodeMenuEntrySelected(object sender, PlayerIndexEventArgs e)
		{
			var menuEntry = (MenuEntry)sender;
		}	
	}
}
