/*
 * Describes one mail recipient as an address, an optional display name and a recipient class, and
 * turns it into the MapiRecipDesc interop record used by MapiMailMessage.
 */
namespace eReceiptReports
{
    public class Recipient
    {
        public string Address = null;
        public string DisplayName = null;
        /// <summary>
        /// Constructors that take no recipientType leave this default of To.
        /// </summary>
        public MapiMailMessage.RecipientType RecipientType = MapiMailMessage.RecipientType.To;

        public Recipient(string address)
        {
            Address = address;
        }

        public Recipient(string address, string displayName)
        {
            Address = address;
            DisplayName = displayName;
        }

        public Recipient(string address, MapiMailMessage.RecipientType recipientType)
        {
            Address = address;
            RecipientType = recipientType;
        }

        public Recipient(string address, string displayName, MapiMailMessage.RecipientType recipientType)
        {
            Address = address;
            DisplayName = displayName;
            RecipientType = recipientType;
        }

        internal MapiMailMessage.MAPIHelperInterop.MapiRecipDesc GetInteropRepresentation()
        {
            MapiMailMessage.MAPIHelperInterop.MapiRecipDesc interop = new MapiMailMessage.MAPIHelperInterop.MapiRecipDesc();
            // With no display name, the address goes into Name and Address stays unset; with a
            // display name, Name gets that name and Address gets the address.
            if (DisplayName == null)
            {
                interop.Name = Address;
            }
            else
            {
                interop.Name = DisplayName;
                interop.Address = Address;
            }
            // The enum's numeric value is copied as is, so the enum numbers are what the interop
            // record receives.
            interop.RecipientClass = (int)RecipientType;
            return interop;
        }
    }
}
