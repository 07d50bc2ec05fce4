/*
 * Attaches notification text to enum members. The attribute stores resource keys and resolves them
 * against the StringTable resources on every read, throwing when a key has no text. GetProperties
 * finds the attribute on an enum value's field by reflection and falls back to a default instance
 * when none can be read.
 */
using System;
using System.Reflection;
using System.Resources;
using Thunderbolt.Resources;

namespace Thunderbolt.Model
{
    [AttributeUsage(AttributeTargets.Field)]
    public class NotificationAttribute : Attribute
    {
        /// <summary>
        /// Created on first access and then shared by every instance of the attribute.
        /// </summary>
        private static ResourceManager _resource;
        private string _popupMessage;
        private string _infoMessage;

        public NotificationAttribute()
        {
            PopupMessage = string.Empty;
            InfoMessage = string.Empty;
        }

        private static ResourceManager Resource
        {
            get { return _resource ?? (_resource = new ResourceManager(typeof(StringTable))); }
        }

        public string PopupMessage
        {
            get
            {
                // The setter stores a key, not text; the getter looks it up each time.
                var resourceString = Resource.GetString(_popupMessage);
                if (string.IsNullOrEmpty(resourceString))
                {
                    throw new Exception("Resource key not found");
                }
                return resourceString;
            }
            set { _popupMessage = value; }
        }

        public string InfoMessage
        {
            get
            {
                var resourceString = Resource.GetString(_infoMessage);
                if (string.IsNullOrEmpty(resourceString))
                {
                    throw new Exception("Resource key not found");
                }
                return resourceString;
            }
            set { _infoMessage = value; }
        }

        public bool BlocksApproval { get; set; }
    }

    public static class NotificationExtension
    {
        internal static NotificationAttribute GetProperties(this Enum enumValue)
        {
            // Looks up the field named by the value's ToString; a value with no named member gives
            // null here.
            var memInfo = enumValue.GetType().GetField(enumValue.ToString());

            try
            {
                // A missing attribute makes the index throw, and a null field throws too; the
                // catch handles both.
                return ((NotificationAttribute[])memInfo.GetCustomAttributes(typeof(NotificationAttribute), false))[0];
            }
            catch
            {
                // Default instance: BlocksApproval false and both message keys empty.
                return new NotificationAttribute();
            }
        }
    }
}
