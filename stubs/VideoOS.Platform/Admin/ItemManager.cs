// Stand-in for the video-management host's SDK: the base of a plug-in's item manager and the types it hands the host.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Forms;

namespace VideoOS.Platform.Admin
{
    /// <summary>
    /// The host calls these to show, create, list and delete the items of one item node. A plug-in's
    /// detail panel raises its change event into ConfigurationChangedByUserHandler, which tells the
    /// host that the item has unsaved changes.
    /// </summary>
    public abstract class ItemManager
    {
        public Item CurrentItem { get; set; }

        /// <summary>True after the user changed the item shown and before it was saved.</summary>
        public bool IsDirty { get; set; }

        public virtual void Init()
        {
        }

        public virtual void Close()
        {
        }

        public virtual UserControl GenerateDetailUserControl()
        {
            return null;
        }

        public virtual void ReleaseUserControl()
        {
        }

        public virtual void ClearUserControl()
        {
        }

        public virtual void FillUserControl(Item item)
        {
        }

        public virtual UserControl GenerateAddUserControl(Item parentItem, FQID suggestedFQID)
        {
            return null;
        }

        public virtual bool ValidateAddUserControl(UserControl addUserControl)
        {
            return true;
        }

        public virtual string GetItemName()
        {
            return "";
        }

        public virtual void SetItemName(string name)
        {
        }

        public virtual bool ValidateAndSaveUserControl()
        {
            return true;
        }

        public virtual Item CreateItem(Item parentItem, FQID suggestedFQID)
        {
            return null;
        }

        public virtual Item CreateItem(Item parentItem, FQID suggestedFQID, UserControl addUserControl)
        {
            return CreateItem(parentItem, suggestedFQID);
        }

        public virtual void DeleteItem(Item item)
        {
        }

        public abstract List<Item> GetItems();

        public virtual List<Item> GetItems(Item parentItem)
        {
            return GetItems();
        }

        public abstract Item GetItem(FQID fqid);

        public virtual Collection<EventGroup> GetKnownEventGroups(CultureInfo culture)
        {
            return new Collection<EventGroup>();
        }

        public virtual Collection<EventType> GetKnownEventTypes(CultureInfo culture)
        {
            return new Collection<EventType>();
        }

        public virtual OperationalState GetOperationalState(Item item)
        {
            return OperationalState.Ok;
        }

        public virtual bool IsContextMenuValid(string command)
        {
            return false;
        }

        protected void ConfigurationChangedByUserHandler(object sender, EventArgs e)
        {
            IsDirty = true;
        }
    }

    public enum OperationalState
    {
        Ok
    }

    public class EventGroup
    {
    }

    public class EventType
    {
    }

    public class SecurityAction
    {
    }
}
