/*
 * Keeps an ordered array of Dialog nodes for one owning MonoBehaviour, together with a name, a
 * description and a label flag. Init sorts the dialogs top to bottom by editor position and, once
 * per initialised state, points each dialog back at this group; Reinitialize clears that state so
 * the links are redone. Groups that are initialised or reset are added once to a static list
 * shared by all groups, and SanityCheckDialogSystemList drops entries whose owner's GameObject is
 * gone. Groups compare by their "owner : name" label.
 */
using UnityEngine;
using System.Collections.Generic;


namespace DialogSystem
{
    [System.Serializable]
    public class DialogsGroup : System.IComparable
    {
       
        [SerializeField]
        string description =string.Empty;

        Dialog activeState;
        Dialog editDialog;
        
        
        [SerializeField]
        string name="Dialog";

          



		/// <summary>
		/// Shared by all groups; AddToDialogSystemList skips duplicates, so a group is listed at
		/// most once. Entries are removed in SanityCheckDialogSystemList and
		/// DialogSystemComponent.OnDestroy.
		/// </summary>
		public static readonly List<DialogsGroup> DialogsGroupList=new List<DialogsGroup>();	
		
		public void AddToDialogSystemList()
		{
			if (!DialogsGroupList.Contains(this))
			DialogsGroupList.Add(this);
			
		}
		
                       

        /// <summary>
        /// Reset fills the single slot with a default dialog.
        /// </summary>
        [SerializeField]
        Dialog[] dialogs = new Dialog[1];

        [SerializeField]
        bool showDialogLabel = false;

        /// <summary>
        /// Not serialized, so a loaded group starts false and its first Init links the dialogs.
        /// </summary>
        bool initialized = false;

        [SerializeField]        
        MonoBehaviour owner;
		
		
		
		
		
		#region IComparable implementation

        /// <summary>
        /// Orders by the "owner : name" label using string comparison; an argument that is not a
        /// DialogsGroup compares as equal (0).
        /// </summary>
        public int CompareTo(object obj)
        {
            DialogsGroup rhs = obj as DialogsGroup;
            if (rhs == null)
                return 0;
            return GuiLabel.CompareTo(rhs.GuiLabel);
        }

		#endregion

		
		
		/// <summary>
		/// Swap-based ordering by Position.y, with the top-most dialog first. Each comparison uses
		/// the current dialogs[i]. Null
		/// entries throw.
		/// </summary>
		public void Sort()
        {
            // Example: y values 50, 10, 30. Pass i=0: 50 > 10 swaps to 10, 50, 30, and 10 is then
            // kept against 30. Pass i=1: 50 > 30 gives 10, 30, 50.
            for (int i = 0; i < dialogs.Length - 1; i++)
            {
                Dialog dl = dialogs[i];
                for (int k = i + 1; k < dialogs.Length; k++)
                {
                    Dialog dr = dialogs[k];

                    if (dl.Position.y > dr.Position.y)
                    {
                        dialogs[i] = dr;
                        dialogs[k] = dl;
                        // dl follows the value now at index i, so the remaining k values are
                        // compared against the new smallest y.
                        dl = dr;
                    }
                }
            }
        }

		
		
        public static string GetFullDialogSystemLabel(DialogsGroup system)
        {
            if (system == null) return "None (Dialog System)";
            return system.OwnerName
                + " : " + system.Name;
        }

        /// <summary>
        /// Linear search that returns the first dialog with a matching name in array order, or null
        /// when none matches.
        /// </summary>
        public Dialog GetDialog(string dialogName)
        {
            foreach (Dialog st in dialogs)
            {
                if (st.Name == dialogName)
                    return st;	
            }

            return null;
        }

        public void Init()
        {
            // Sorting runs on every call, while the back-link loop runs only until initialized is
            // set.
            Sort();
            if (!initialized)
            {
                initialized = true;
                foreach (Dialog st in dialogs)
                {
                    st.DialogsGroup = this;
                }
            }
        }

        public void Init(MonoBehaviour component)
        {
            owner = component;
			
			AddToDialogSystemList();
            Init();
        }

        /// <summary>
        /// Used after the dialogs array has been replaced, so the new Dialog objects get this group
        /// as their DialogsGroup.
        /// </summary>
        public void Reinitialize()
        {
            initialized = false;
            Init();
        }

        /// <summary>
        /// Restores defaults: one dialog named "Dialog 1" at (200, 200), sized 100 by 16. The
        /// initialized flag is left as it was, so the new dialog is linked to this group directly
        /// instead of waiting for Init.
        /// </summary>
        public void Reset(MonoBehaviour component)
        {
            owner = component;
			
			AddToDialogSystemList();
            name = "Dialog System";
            description = string.Empty;
            dialogs = new Dialog[1];
            // Runs after owner is set, so the Dialog constructor can find the owner's GameObject
            // and its "Model" child for the response object.
            Dialog st = new Dialog(this);
            st.DialogsGroup = this;
            st.Name = "Dialog 1";
            st.Position = new Rect(200, 200, 100, 16);
            Dialogs[0] = st;
        }
		
		
		/// <summary>
		/// Drops each registered group whose owner is null or destroyed; Unity's overloaded ==
		/// makes a destroyed owner compare equal to null, so GameObject returns null for it.
		/// </summary>
		public static void SanityCheckDialogSystemList()
		{
			List<DialogsGroup> toRemove = new List<DialogsGroup>();
			foreach (DialogsGroup system in DialogsGroupList)
			{
				if (system.GameObject == null)
				{
					// --- cannot remove within a foreach, be gone later
					toRemove.Add(system);
				}
			}
			
			foreach (DialogsGroup system in toRemove)
			{
				DialogsGroupList.Remove(system);
			}
		}
		


        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        public Dialog EditDialog
        {
            get { return editDialog; }
            set { editDialog = value; }
        }

        public GameObject GameObject
        {
            get
            {
                if (Owner != null)
                    return Owner.gameObject;
                else
                    return null;
            }
        }

        public string GameObjectName
        {
            get
            {
                if (Owner != null)
                    return Owner.gameObject.name;
                else
                    return "[missing GameObject]";
            }
        }

        /// <summary>
        /// Used by CompareTo; a group without an owner gives " : " followed by its name.
        /// </summary>
        string GuiLabel
        {
            get
            {
                return OwnerName 
                    + " : " + Name;
            }
        }

        public bool Initialized
        {
            get { return initialized; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public MonoBehaviour Owner
        {
            get { return owner; }
            set { owner = value; }
        }

        public string OwnerName
        {
            get 
            {
                if (owner != null)
                    return owner.name;
                else
                    return string.Empty;
            }
        }

        public bool ShowDialogLabel
        {
            get { return showDialogLabel; }
            set { showDialogLabel = value; }
        }

        public Dialog[] Dialogs
        {
            get { return dialogs; }
            set { dialogs = value; }
        }
    }
}
