/*
 * Keeps the device's settings in Application.Current.Properties. The constructor copies any stored
 * values into properties, and the Set, Save and GetDocNo methods write values back and ask
 * Xamarin.Forms to persist the dictionary. Each instance is a snapshot taken at construction, so
 * writes made through one instance do not reach others already created. Application.Current must
 * exist before construction. PassIsOk is neither loaded nor saved, so it lasts only as long as the
 * instance.
 */
using System;
using Xamarin.Forms;

namespace NavWMS.Process
{
    public class AppSetup
    {
        public String   Picker { get; set; }
        public String   Location { get; set; }
        public String   SalesBin { get; set; }
        public String   PurchBin { get; set; }
        public String   TransitBin { get; set; }
        public String   WebServiceUrl { get; set; }
        public String   Usr { get; set; }
        public String   Pwd { get; set; }
        public String   Domain { get; set; }
        public String   IdPDA { get; set; }
        public int      DocNo { get; set; }
        public bool     PassIsOk { get; set; }

        /// <summary>
        /// These are keys in the shared Properties dictionary; renaming one leaves the values saved
        /// under the old key unread.
        /// </summary>
        const String CURR_PICKER = "WMSpicker";
        const String CURR_LOC = "WMSlocation";
        const String CURR_SBIN = "WMSSalesBin";
        const String CURR_PBIN = "WMSPurchBin";
        const String CURR_TBIN = "WMSTransitBin";
        const String CURR_URL = "WMSurl";
        const String CURR_USR = "WMSusr";
        const String CURR_PWD = "WMSpwd";
        const String CURR_DOM = "WMSdomain";
        const String CURR_DOC = "WMSdoc";
        const String CURR_PDA = "WMSpda";
        /// <summary>
        /// A key that was never saved leaves its property null, or 0 for DocNo. Values are read
        /// with ToString, so whatever type was stored comes back as text.
        /// </summary>
        public AppSetup()
        {
            if (Application.Current.Properties.ContainsKey(CURR_PICKER))
                Picker = Application.Current.Properties[CURR_PICKER].ToString();
            if (Application.Current.Properties.ContainsKey(CURR_LOC))
                Location = Application.Current.Properties[CURR_LOC].ToString();
            if (Application.Current.Properties.ContainsKey(CURR_URL))
                WebServiceUrl = Application.Current.Properties[CURR_URL].ToString();
            if (Application.Current.Properties.ContainsKey(CURR_USR))
                Usr = Application.Current.Properties[CURR_USR].ToString();
            if (Application.Current.Properties.ContainsKey(CURR_PWD))
                Pwd = Application.Current.Properties[CURR_PWD].ToString();
            if (Application.Current.Properties.ContainsKey(CURR_DOM))
                Domain = Application.Current.Properties[CURR_DOM].ToString();
            if (Application.Current.Properties.ContainsKey(CURR_SBIN))
                SalesBin = Application.Current.Properties[CURR_SBIN].ToString();
            if (Application.Current.Properties.ContainsKey(CURR_PBIN))
                PurchBin = Application.Current.Properties[CURR_PBIN].ToString();
            if (Application.Current.Properties.ContainsKey(CURR_TBIN))
                TransitBin = Application.Current.Properties[CURR_TBIN].ToString();
            // GetDocNo stores an int, whose ToString parses back. A non-numeric stored value makes
            // Convert.ToInt32 throw and aborts construction.
            if (Application.Current.Properties.ContainsKey(CURR_DOC))
                DocNo = Convert.ToInt32(Application.Current.Properties[CURR_DOC].ToString());
            if (Application.Current.Properties.ContainsKey(CURR_PDA))
                IdPDA = Application.Current.Properties[CURR_PDA].ToString();

        }
        /// <summary>
        /// Updates the in-memory value and the stored key together. SavePropertiesAsync is not
        /// awaited, so the method returns before storage is written.
        /// </summary>
        public void SetPicker(String newPicker)
        {
            Picker= newPicker;
            Application.Current.Properties[CURR_PICKER] = newPicker;
            Application.Current.SavePropertiesAsync();
        }
        /// <summary>
        /// Each SavePropertiesAsync call writes the whole dictionary, so the last call also covers
        /// the earlier keys.
        /// </summary>
        public void SetLocation(String newLocation, String newSalesBin, String newPurchBin, String newTransitBin)
        {
            Location = newLocation;
            SalesBin = newSalesBin;
            PurchBin = newPurchBin;
            TransitBin = newTransitBin;
            Application.Current.Properties[CURR_LOC] = newLocation;
            Application.Current.SavePropertiesAsync();
            Application.Current.Properties[CURR_SBIN] = newSalesBin;
            Application.Current.SavePropertiesAsync();
            Application.Current.Properties[CURR_PBIN] = newPurchBin;
            Application.Current.SavePropertiesAsync();
            Application.Current.Properties[CURR_TBIN] = newTransitBin;
            Application.Current.SavePropertiesAsync();
        }
        /// <summary>
        /// Persists only the connection fields and the device id, from the current property values,
        /// so set those properties first. Picker, the bins and DocNo are written by their own
        /// methods.
        /// </summary>
        public void SaveSetup()
        {
            Application.Current.Properties[CURR_URL] = WebServiceUrl;
            Application.Current.SavePropertiesAsync();
            Application.Current.Properties[CURR_USR] = Usr;
            Application.Current.SavePropertiesAsync();
            Application.Current.Properties[CURR_PWD] = Pwd;
            Application.Current.SavePropertiesAsync();
            Application.Current.Properties[CURR_DOM] = Domain;
            Application.Current.SavePropertiesAsync();
            Application.Current.Properties[CURR_PDA] = IdPDA;
            Application.Current.SavePropertiesAsync();
        }
        /// <summary>
        /// Increments before saving and returning. A missing key (DocNo 0) yields 1, and a stored
        /// 41 yields and stores 42. An instance created before this call still holds the older
        /// counter.
        /// </summary>
        public int GetDocNo()
        {
            DocNo += 1;
            Application.Current.Properties[CURR_DOC] = DocNo;
            Application.Current.SavePropertiesAsync();

            return DocNo;
        }
    }
}
