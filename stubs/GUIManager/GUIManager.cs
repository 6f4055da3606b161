// Stand-in for the GUIManager brick and the GUILibraryInterfaces library of the host (not served by any registry):
// it holds the dialog boxes that the host declares and the user data they are given. No screen is shown:
// a dialog box's result is the user data it was given, as if it had been validated as shown.
#region Class's using
using System.Collections.Generic;
using System.Linq;
//
using ArchitectureLayer.Architecture;
#endregion

namespace GUIManager.Architecture
{
    /// <summary>
    /// Owner of user interfaces
    /// </summary>
    public class OwnerUI
    {
        public OwnerUI(string uiOwnerId)
        {
            UIOwnerId = uiOwnerId;
        }

        public string UIOwnerId { get; }
    }

    /// <summary>
    /// The GUI manager port
    /// </summary>
    public interface IGUIManagerPort : IFunctionalPort
    {
        List<string> GetDialogBoxList(OwnerUI uiOwner);

        string GetDialogBoxTitle(string dialogBoxName);

        bool IsDialogBox(string dialogBoxName);

        void SetUserDataToDialogBox(string dialogBoxName, object[] userData);

        object[] GetDialogBoxResult(string dialogBoxName);
    }

    /// <summary>
    /// The host's GUI manager
    /// </summary>
    public class GUIManagerPort : IGUIManagerPort
    {
        #region DialogBox class
        private class DialogBox
        {
            public string ownerId;
            public string title;
            public object[] userData;
        }
        #endregion

        private readonly Dictionary<string, DialogBox> dialogBoxes = new Dictionary<string, DialogBox>();

        /// <summary>
        /// Declares a dialog box of the host
        /// </summary>
        /// <param name="uiOwner">its owner</param>
        /// <param name="dialogBoxName">its name</param>
        /// <param name="title">its title</param>
        public void DeclareDialogBox(OwnerUI uiOwner, string dialogBoxName, string title)
        {
            dialogBoxes[dialogBoxName] = new DialogBox { ownerId = uiOwner.UIOwnerId, title = title };
        }

        #region IGUIManagerPort implementation
        public List<string> GetDialogBoxList(OwnerUI uiOwner)
        {
            return dialogBoxes.Where(dialogBox => dialogBox.Value.ownerId == uiOwner.UIOwnerId).Select(dialogBox => dialogBox.Key).ToList();
        }

        public string GetDialogBoxTitle(string dialogBoxName)
        {
            return dialogBoxes[dialogBoxName].title;
        }

        public bool IsDialogBox(string dialogBoxName)
        {
            return dialogBoxName != null && dialogBoxes.ContainsKey(dialogBoxName);
        }

        public void SetUserDataToDialogBox(string dialogBoxName, object[] userData)
        {
            dialogBoxes[dialogBoxName].userData = userData;
        }

        public object[] GetDialogBoxResult(string dialogBoxName)
        {
            return dialogBoxes[dialogBoxName].userData;
        }
        #endregion
    }
}

namespace GUILibraryInterfaces.DialogBox
{
    /// <summary>
    /// Settings of a file dialog box
    /// </summary>
    public class FileDialogSettings
    {
        /// <summary>
        /// Name of the file dialog box to open
        /// </summary>
        public string FileDialogId { get; set; }
    }
}
