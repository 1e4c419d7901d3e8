#region Using Statements
using System;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics;
#endregion

namespace GP
{
    /// <summary>
    /// "Help &amp; Options": opens How To Play, Controls, Credits and the "Change Settings" page,
    /// which is this class again with the settings entries. A setting's entry shows its current
    /// value and toggles it when selected. Each change saves the options at once, but
    /// LevelRepository.SaveOptions keeps only Use Mouse and the volumes.
    /// </summary>
    internal class OptionsMenuScreen : MenuScreen
    {
        #region Fields

        private bool _isSettingsPage;

        private MenuEntry _useMouseMenuEntry;
        private MenuEntry _rumbleMenuEntry;
        private MenuEntry _machineGunMenuEntry;

        #endregion

        #region Properties

        /// <summary>
        /// The narrow phase collider of every physics simulator in menus and gameplay. SAT gives
        /// circles and pyramids their own shapes in Block.
        /// </summary>
        public static NarrowPhaseCollider FarseerNarrowPhaseCollider
        {
            get { return NarrowPhaseCollider.SAT; }
        }

        #endregion

        #region Initialization

        public OptionsMenuScreen()
            : this(false)
        {
        }

        private OptionsMenuScreen(bool isSettingsPage)
            : base(isSettingsPage ? "Change Settings" : "Help & Options", true, 6)
        {
            _isSettingsPage = isSettingsPage;
        }

        public override void Initialize()
        {
            base.Initialize();

            _camera.ConfigureForMenuUsage();
        }

        /// <summary>
        /// Entries are made here because the machine gun entry depends on the save.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();

            if (_isSettingsPage)
            {
                _useMouseMenuEntry = AddMenuEntry("", UseMouseMenuEntrySelected);
                _rumbleMenuEntry = AddMenuEntry("", RumbleMenuEntrySelected);

                // Offered only once the machine gun has been won.
                if (ScreenManager.IsMachineGunVisibleInMenu)
                    _machineGunMenuEntry = AddMenuEntry("", MachineGunMenuEntrySelected);

                AddMenuEntry("Reset Progress", ResetProgressMenuEntrySelected);
                SetMenuEntryText();
            }
            else
            {
                AddMenuEntry("How To Play", HowToPlayMenuEntrySelected);
                AddMenuEntry("Controls", ControlsMenuEntrySelected);
                AddMenuEntry("Change Settings", ChangeSettingsMenuEntrySelected);
                AddMenuEntry("Credits", CreditsMenuEntrySelected);
            }

            AddMenuEntry("Back", OnCancel);
        }

        MenuEntry AddMenuEntry(string text, EventHandler<PlayerIndexEventArgs> selected)
        {
            MenuEntry menuEntry = new MenuEntry(text);
            menuEntry.Selected += selected;
            MenuEntries.Add(menuEntry);
            return menuEntry;
        }

        #endregion

        #region Handle Input

        void HowToPlayMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new HowToPlayMenuScreen(), ControllingPlayer);
        }

        void ControlsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new ControlsMenuScreen(), ControllingPlayer);
        }

        void ChangeSettingsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new OptionsMenuScreen(true), ControllingPlayer);
        }

        void CreditsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new CreditsMenuScreen(), ControllingPlayer);
        }

        void UseMouseMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.UseMouse = !ScreenManager.UseMouse;
            SaveOptions();
        }

        void RumbleMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.UseRumble = !ScreenManager.UseRumble;
            SaveOptions();
        }

        void MachineGunMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.UseMachineGun = !ScreenManager.UseMachineGun;
            SaveOptions();
        }

        void ResetProgressMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            MessageBoxScreen confirmResetMessageBox = new MessageBoxScreen("Please Confirm\nAll site progress and medals\nwill be lost.");
            confirmResetMessageBox.Accepted += ConfirmResetMessageBoxAccepted;
            ScreenManager.AddScreen(confirmResetMessageBox, e.PlayerIndex);
        }

        /// <summary>
        /// The reset locks the machine gun again, so it is switched off too.
        /// </summary>
        void ConfirmResetMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.LevelRepository.DeleteAndRecreateSaveFile();
            ScreenManager.UseMachineGun = false;

            // Leaves the settings page, whose machine gun entry may no longer apply.
            ExitScreen();
        }

        void SaveOptions()
        {
            ScreenManager.LevelRepository.SaveOptions();
            SetMenuEntryText();
        }

        void SetMenuEntryText()
        {
            // Example label: "Use Mouse: Off".
            _useMouseMenuEntry.Text = "Use Mouse: " + OnOff(ScreenManager.UseMouse);
            _rumbleMenuEntry.Text = "Rumble: " + OnOff(ScreenManager.UseRumble);
            if (_machineGunMenuEntry != null)
                _machineGunMenuEntry.Text = "Machine Gun: " + OnOff(ScreenManager.UseMachineGun);
        }

        static string OnOff(bool value)
        {
            return value ? "On" : "Off";
        }

        #endregion
    }
}
