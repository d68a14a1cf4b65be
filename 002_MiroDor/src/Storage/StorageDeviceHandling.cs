/*
 * Manages one per-player save device and one shared save device, reacting to their events and to
 * public alert flags. Update must run each frame: it updates both devices, then turns at most one
 * pending alert into an asynchronous message box, and clears WaitingForSaveDevice once a device is
 * ready again. The message-box callbacks either drop the player device or re-prompt by calling
 * RemoveStorageDeviceInstance and then SetupStorageDevice. WaitingForSaveDevice suppresses new
 * alerts while a replacement device is being chosen.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using EasyStorage;
using Microsoft.Xna.Framework.GamerServices;
#endregion
namespace MiroDor.Storage
{
    /// <summary>
    /// Handling of Storage Devices
    /// </summary>
    public static class StorageDeviceHandling
    {
        #region Settings
        /// <summary>
        /// Requests the loading-error message on the next Update, which clears it once shown.
        /// </summary>
        static public bool LoadingErrorAlert;
        /// <summary>
        /// Device for PlayerIndex; null until SetupStorageDevice runs, and set back to null by
        /// removal and by several message-box callbacks.
        /// </summary>
        static public PlayerSaveDevice PlayerSaveDevice;
        /// <summary>
        /// Replaced on each SetupSharedStorageDevice call and set to null when that device reports
        /// a disconnection.
        /// </summary>
        public static SharedSaveDevice SharedSaveDevice;
        /// <summary>
        /// Raised by DeviceDisconnected only while no replacement is pending; Update turns it into
        /// the disconnect message.
        /// </summary>
        static public bool SaveDeviceDisconnectedAlert;
        /// <summary>
        /// Checked first in Update, so it takes priority over the loading and disconnect alerts.
        /// </summary>
        static public bool SavingErrorAlert;
        /// <summary>
        /// True from showing a saving-error or disconnect message until SaveDeviceReady reports
        /// true; while set, Update shows no new alert.
        /// </summary>
        static public bool WaitingForSaveDevice;
        #endregion

        #region Storage Device Methods
        /// <summary>
        /// Checks if the storage device is ready
        /// </summary>
        /// <returns>Is storage device ready</returns>
        static public bool SaveDeviceReady()
        {
            // The device may not exist yet or may have been removed, so null counts as not ready.
            if (PlayerSaveDevice == null)
                return false;
            return PlayerSaveDevice.IsReady;
        }

        #region Setups


        /// <summary>
        /// Changing this makes the next SetupStorageDevice build a new device, because the existing
        /// one belongs to another player.
        /// </summary>
        static public PlayerIndex PlayerIndex = PlayerIndex.One;
        /// <summary>
        /// Setup of the Storage Device
        /// </summary>
        static public void SetupStorageDevice()
        {
            EasyStorageSettings.SetSupportedLanguages(
                Language.English);
            // The existing device is reused only when it belongs to the same player; otherwise a
            // new one is created and the three handlers are attached.
            if (PlayerSaveDevice == null || PlayerSaveDevice.Player != PlayerIndex)
            {
                PlayerSaveDevice = new PlayerSaveDevice(PlayerIndex);
                PlayerSaveDevice.DeviceSelectorCanceled +=
                    new EventHandler<SaveDeviceEventArgs>(
                        DeviceSelectorCanceled);
                PlayerSaveDevice.DeviceDisconnected +=
                    new EventHandler<SaveDeviceEventArgs>(
                        DeviceDisconnected);
                PlayerSaveDevice.DeviceSelected +=
                    new EventHandler<EventArgs>(
                        DeviceSelected);
            }
            // Prompts on every call, even when the existing device was reused.
            PlayerSaveDevice.PromptForDevice();
        }

        static public void SetupSharedStorageDevice()
        {
            EasyStorageSettings.SetSupportedLanguages(
                Language.English);

            // A new shared device is created on every call, replacing the previous reference.
            SharedSaveDevice = new SharedSaveDevice();
            SharedSaveDevice.DeviceDisconnected +=
                    new EventHandler<SaveDeviceEventArgs>(
                        SharedDeviceDisconnected);

            SharedSaveDevice.PromptForDevice();
        }
        #endregion
        /// <summary>
        /// Effective removing of the storage device instance
        /// </summary>
        static public void RemoveStorageDeviceInstance()
        {
            if (PlayerSaveDevice != null)
            {
                // Removing a newly created delegate works because delegates to the same static
                // method compare equal, so the earlier subscription is detached.
                PlayerSaveDevice.DeviceSelectorCanceled -=
                    new EventHandler<SaveDeviceEventArgs>(
                        DeviceSelectorCanceled);
                PlayerSaveDevice.DeviceDisconnected -=
                    new EventHandler<SaveDeviceEventArgs>(
                        DeviceDisconnected);
                PlayerSaveDevice.DeviceSelected -=
                    new EventHandler<EventArgs>(
                        DeviceSelected);
                // Clearing the reference makes SaveDeviceReady return false and lets
                // SetupStorageDevice build a fresh device.
                PlayerSaveDevice = null;
            }
        }

        #region EventHandler
        static public void DeviceDisconnected(object device,
            SaveDeviceEventArgs e)
        {
            // While a replacement is pending, e.Response is left unchanged; otherwise the response
            // is set to Nothing and the alert flag is raised, so Update shows this class's own
            // message.
            if (WaitingForSaveDevice == false)
            {
                e.Response = SaveDeviceEventResponse.Nothing;
                SaveDeviceDisconnectedAlert = true;
            }
        }

        static public void DeviceSelected(object device, EventArgs e)
        {
            // Takes the device that raised the event as the current player device.
            PlayerSaveDevice = (PlayerSaveDevice)device;
        }
        static public void DeviceSelectorCanceled(object device,
            SaveDeviceEventArgs e)
        {
            // Applied to every cancellation, whichever player cancelled.
            e.Response = SaveDeviceEventResponse.Force;
        }

        static public void SharedDeviceDisconnected(object device,
            SaveDeviceEventArgs e)
        {
            // Only the reference is cleared; no alert is raised, and Update stops updating the
            // shared device.
            SharedSaveDevice = null;
        }
        #endregion

        /// <summary>
        /// Message loop for storage device being removed
        /// </summary>
        static public void ShowDeviceDisconnectedMessage()
        {
            // Button order matters: DeviceDisconnectedCallback treats index 0 as choosing another
            // device and index 1 as quitting.
            List<string> text = new List<string>();
            text.Add("Continue With Another Storage Device");
            text.Add("Quit To Start Screen Without Saving");
            string message =
                "The storage device has been removed.";
            message += "\n\nYou can choose a new storage device";
            message += "\n(if there is only one storage device,\nthis will be "
                + "selected automatically).";
            message += "\n\nBe aware that you might overwrite any\nsavegame "
                + "slots on the new device!";

            // Returns at once; the callback runs after the player picks an option, and button 0 is
            // the default.
            Guide.BeginShowMessageBox("Battlepaths Message", message,
                text, 0, MessageBoxIcon.Alert, DeviceDisconnectedCallback, null);
        }

        /// <summary>
        /// Message for storage device being removed
        /// </summary>
        static public void ShowDeviceDisconnectedMessageMainMenu()
        {
            // The callback ignores the choice and only clears the player device reference.
            List<string> text = new List<string>();
            text.Add("OK");
            string message =
                "The storage device has been removed.";
            message += "\n\nThe game will return to the start screen.";

            Guide.BeginShowMessageBox("Battlepaths Message", message,
                text, 0, MessageBoxIcon.Alert, DeviceDisconnectedCallbackMainMenu, null);
        }

        /// <summary>
        /// Message loop for error when loading from the storage device
        /// </summary>
        static public void ShowLoadingErrorMessage()
        {
            // With only one button, LoadingErrorCallback needs no check and removes the device
            // instance.
            List<string> text = new List<string>();
            text.Add("Return To Start Screen");
            string message =
                "An error occured while reading from the\nstorage device.";
            message += "\n\nCheck your storage device and/or\n"
                + "try loading from another game slot.";

            Guide.BeginShowMessageBox("Battlepaths Message", message,
                text, 0, MessageBoxIcon.Alert, LoadingErrorCallback, null);
        }

        /// <summary>
        /// Message loop for error when saving to the storage device
        /// </summary>
        static public void ShowSavingErrorMessage()
        {
            // Uses the same buttons and callback as the disconnect message, so option 0 re-prompts
            // and option 1 drops the device.
            List<string> text = new List<string>();
            text.Add("Continue With Another Storage Device");
            text.Add("Quit To Start Screen Without Saving");
            string message =
                "An error occured while writing to the storage device.";
            message += "\n\nYou can choose a new storage device";
            message += "\n(if there is only one storage device,\nthis will be "
                + "selected automatically).";
            message += "\n\nBe aware that you might overwrite any\n"
                + "savegame slots on the new device!";

            Guide.BeginShowMessageBox("Battlepaths Message", message,
                text, 0, MessageBoxIcon.Alert, DeviceDisconnectedCallback, null);
        }

        /// <summary>
        /// Message loop for error when saving to the storage device
        /// when unsaved progress is lost
        /// </summary>
        static public void ShowSavingErrorMessageNoWayBack()
        {
            // The single button leads to SavingErrorCallback, which removes the device without
            // prompting for a new one.
            List<string> text = new List<string>();
            text.Add("Quit To Start Screen");
            string message =
                "An error occured while writing to the Storage Device.";
            message += "\n\nThe game will return to the start screen\n";
            message += "All unsaved progess is lost.";

            Guide.BeginShowMessageBox("Battlepaths Message", message,
                text, 0, MessageBoxIcon.Alert, SavingErrorCallback, null);
        }

        /// <summary>
        /// Update the storage device
        /// </summary>
        /// <param name="gameTime">The game time</param>
        static public void Update(GameTime gameTime)
        {
            // Each device that exists is updated before the alert flags are checked.
            if (PlayerSaveDevice != null)
                PlayerSaveDevice.Update(gameTime);
            if (SharedSaveDevice != null)
                SharedSaveDevice.Update(gameTime);
            //Invoking the storage device
            if (SavingErrorAlert == true && WaitingForSaveDevice == false)
            {
                // The if/else chain handles at most one alert per call, in the order saving,
                // loading, disconnect; for example, if both the saving and disconnect flags are
                // set, only the saving message appears and the disconnect flag is cleared so that
                // one failure is not reported twice.
                SavingErrorAlert = false;
                WaitingForSaveDevice = true;
                ShowSavingErrorMessage();
                SaveDeviceDisconnectedAlert = false;
            }
            else if (LoadingErrorAlert == true && WaitingForSaveDevice == false)
            {
                // WaitingForSaveDevice is not set here, because the loading-error callback removes
                // the device instead of prompting for a new one.
                ShowLoadingErrorMessage();
                LoadingErrorAlert = false;
                SaveDeviceDisconnectedAlert = false;
            }
            else if (SaveDeviceDisconnectedAlert == true
                && WaitingForSaveDevice == false)
            {
                SaveDeviceDisconnectedAlert = false;
                WaitingForSaveDevice = true;
                ShowDeviceDisconnectedMessage();
            }
            else if (WaitingForSaveDevice && SaveDeviceReady())
            {
                // Reached only when no alert is pending; once the new device is ready, disconnect
                // alerts are enabled again.
                WaitingForSaveDevice = false;
            }
        }
        #endregion
        #region Guide Callbacks
        /// <summary>
        /// Callback function for the chosen message box option
        /// </summary>
        /// <param name="r">The result of the message box</param>
        static public void DeviceDisconnectedCallback(IAsyncResult r)
        {
            // Null when the guide is dismissed without a choice.
            int? chosenOption = Guide.EndShowMessageBox(r);
            // Trace: option 1 clears the reference and returns; option 0 or null falls through to
            // re-prompt; any other value returns without change.
            if (chosenOption == 1)
            {
                PlayerSaveDevice = null;
                return;
            }
            else if (chosenOption == 0 || !chosenOption.HasValue) { }
            else { return; }
            // Removal must come first, so SetupStorageDevice sees null, creates a new device with
            // handlers, and prompts.
            RemoveStorageDeviceInstance();
            SetupStorageDevice();
        }

        static public void DeviceDisconnectedCallbackMainMenu(IAsyncResult r)
        {
            
            // Only the reference is cleared, whichever button was chosen.
            PlayerSaveDevice = null;
        }

        static public void LoadingErrorCallback(IAsyncResult r)
        {
            // Ends the asynchronous message box; the single option needs no check.
            Guide.EndShowMessageBox(r);
            RemoveStorageDeviceInstance();
        }

        static public void SavingErrorCallback(IAsyncResult r)
        {
            // Same as the loading case: end the box, then detach and drop the player device.
            Guide.EndShowMessageBox(r);
            RemoveStorageDeviceInstance();
        }
        #endregion
    }
}
