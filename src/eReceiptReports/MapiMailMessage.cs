/*
 * Holds MAPI recipient data: a RecipientType number becomes MapiRecipDesc.RecipientClass, so To
 * gives 1 and CC gives 2.
 */
namespace eReceiptReports
{
    public class MapiMailMessage
    {
        /// <summary>
        /// The values are MAPI's recipient class numbers.
        /// </summary>
        public enum RecipientType
        {
            To = 1,
            CC = 2,
            BCC = 3
        };

        internal class MAPIHelperInterop
        {
            public class MapiRecipDesc
            {
                public int RecipientClass;
                public string Name;
                public string Address;
            }
        }
    }
}
