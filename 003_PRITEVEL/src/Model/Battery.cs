/*
 * Turns one battery test result into bindable display state: the constructor reads the result
 * code, the battery slot (1 or 2) and the application-wide advanced flag, then fills status and
 * description text, a result-view keyword, visibilities and the command behind the battery's
 * button. In advanced mode it first builds the per-field detail strings through
 * setadvancedModeText, which formats each raw reading with the setAdvancedValue overloads and ends
 * by appending a warranty identifier through setWarrantyMessage. In basic mode setLinkMessage
 * decides whether the purchase button shows and with which text. The button commands route to
 * click handlers that either build a redirect from the settings' language and product info or open
 * a calibration page in a solution viewer. Most text comes from the shared csSettings translation
 * lookup, so the settings object passed in must be ready before construction.
 */
using System;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;

using System.Xml.Serialization;
using Microsoft.Win32;

using HP.SupportFramework.UI.ViewModel;

using PRITEVEL;



namespace PRITEVEL.Model
{
    ////*******************************************************************
    ////Battery Model class
    ////This class is the ViewModel for a single battery test result
    ////*******************************************************************
    class Battery : ViewModelBase
    {
        private static bool isProductInfoSet = false;
        /// <summary>
        /// Set straight to Hidden in the constructor before any result logic, so no change notice
        /// is raised for that first value; setLinkMessage or the advanced-mode branch may replace
        /// it afterwards through the notifying property.
        /// </summary>
        private Visibility purchasebuttonvisibility;
        private string batterydesctext;
        private string batterystatustext;
        private int batteryindex;
        private string purchasebatterydesc;
        /// <summary>
        /// Holds one of the keywords "ok", "poor", "fail" or "unknown", chosen by the constructor's
        /// switch on the result code or by its catch block.
        /// </summary>
        private string batteryresultview;
        /// <summary>
        /// Built by concatenation: setadvancedModeText resets it to the translated failure-ID
        /// label, then setWarrantyMessage appends a suffix such as " OK", "SOK", " REOOW", " N/A"
        /// or a generated warranty ID.
        /// </summary>
        private string batterywarrantyiddesc;
        private string batteryindexdesc;
        private string testresulttext;
        private string failurevalue;
        /// <summary>
        /// Copied once from the application properties in the constructor; it gates the detail
        /// strings, the purchase-button logic in setLinkMessage and the " OK" branch of
        /// setWarrantyMessage.
        /// </summary>
        private bool advancedMode;
        //Check main application flag for rendering results advanced or basic view
        private Visibility advancemodevisibility;

        //Strings used for advanced status views
        private string txtsvc1warrantylength;
        private string txtsvc1terminalvoltage;
        private string txtsvc1cyclecount;
        private string txtsvc1designvoltage;
        private string txtsvc1manufacturer;
        private string txtsvc1cellvoltage1;
        private string txtsvc1mfgDate;
        private string txtsvc1cellVoltage2;
        private string txtsvc1serialnumber;
        private string txtsvc1cellvoltage3;
        private string txtsvc1temperature;
        private string txtsvc1cellvoltage4;
        private string txtsvc1designcapacity;
        private string txtsvc1status;
        private string txtsvc1fullchargecapacity;
        private string txtsvc1acpower;
        private string txtsvc1remainingcapacity;
        private string txtsvc1assemblynumber;
        private string txtsvc1current;
        private string txtchargecapacityvalue1;
        /// <summary>
        /// Starts Collapsed; only setWarrantyMessage makes it Visible, and only for result codes
        /// that branch handles.
        /// </summary>
        private Visibility batterywarrantyidvisibility = System.Windows.Visibility.Collapsed;
        private Visibility basicmodevisibility = System.Windows.Visibility.Collapsed;
        /// <summary>
        /// Starts Collapsed; only the advanced-mode branch of the constructor changes it, and for
        /// slot 2 it stays Collapsed.
        /// </summary>
        private Visibility battery1chargevisibility = System.Windows.Visibility.Collapsed;
        private string clippableitemtip;         //string for messagebox to clip display
        private string batterychargetext;

        /// <summary>
        /// Assigned by the constructor according to result code and slot; it stays null for codes
        /// 0x60 and 0x90–0x95, and for any slot number other than 1 or 2.
        /// </summary>
        public System.Windows.Input.ICommand BatteryButtonCommand { get; set; }

        /// <summary>
        /// This default instance is replaced by the constructor argument when that argument is
        /// non-null; when it is null the default stays and the constructor sets nothing else.
        /// </summary>
        csSettings HCSettings = new csSettings();   //Creates the settings object that has test information

        /// <summary>
        /// Builds the whole display state in one pass. The order matters: advanced detail text is
        /// built first, then the switch fills status, description and command, and finally the hex
        /// code is appended to the status in advanced mode. Any exception anywhere in the pass
        /// lands in the catch, which resets the view to an error state.
        /// </summary>
        public Battery(BCResults res, int battindex, csSettings hcsettings)
        {
            // Only given a value inside the catch block, where it feeds the hex suffix of the
            // status text.
            int failresult;
            try
            {
                // With null settings the object keeps its defaults: all text null, basic and
                // detail views Collapsed and no button command.
                if (hcsettings != null)
                {
                    HCSettings = hcsettings;
                    // Hidden is the starting state for the purchase button; setLinkMessage may
                    // later make it Visible in basic mode, and the advanced branch may collapse
                    // it.
                    purchasebuttonvisibility = System.Windows.Visibility.Hidden;
                    // A slot number of zero or below leaves everything except the purchase-button
                    // visibility at its default.
                    if (battindex > 0)
                    {
                        batteryindex = battindex;
                        // Unboxing throws if the application property is missing or not a bool,
                        // which sends construction to the catch block and shows the error text.
                        advancedMode = (bool)Application.Current.Properties["advancedMode"];

                        // Only slots 1 and 2 get a label; any higher slot number leaves
                        // BatteryIndexDesc null while the rest of the logic still runs.
                        if (battindex == 1)
                            BatteryIndexDesc = HCSettings.getResourceTranslation("strPrimary");
                        else if (battindex == 2)
                            BatteryIndexDesc = HCSettings.getResourceTranslation("strSecondary");

                        if (advancedMode)
                        {
                            // Called before the switch so detail strings and the warranty label
                            // already exist; setWarrantyMessage runs inside it, which is why the
                            // switch below skips its own warranty call in advanced mode.
                            setadvancedModeText(batteryindex, res);
                            // The same range test guards setadvancedModeText, so the detail panel
                            // is only shown when its strings were filled. Example: 0x45 is below
                            // 0x60 and shows details; 0x60 and 0x92 fall outside and show the
                            // basic view instead.
                            if ((res.testResultCode < 0x60) || ((res.testResultCode >= 0x70) && (res.testResultCode < 0x80)))
                            {
                                AdvanceModeVisibility = System.Windows.Visibility.Visible;
                                BasicModeVisibility = System.Windows.Visibility.Collapsed;
                                // Detail view and purchase button are exclusive here; in the else
                                // branch the purchase button keeps whatever visibility it had.
                                PurchaseButtonVisibility = System.Windows.Visibility.Collapsed;
                            }
                            else
                            {
                                AdvanceModeVisibility = System.Windows.Visibility.Collapsed;
                                BasicModeVisibility = System.Windows.Visibility.Visible;
                            }

                            // Only slot 1 ever shows the charge indicator, taking its visibility
                            // from the shared global value; slot 2 is forced Collapsed.
                            if (battindex == 2)
                            {
                                battery1chargevisibility = System.Windows.Visibility.Collapsed;
                            }
                            else
                            {
                                battery1chargevisibility = GlobalDataClass.ChargeVisibility;
                            }
                        }


                        // Each group of codes sets the same three things: a view keyword, a
                        // translated status and a translated description, plus, for most groups, a
                        // slot-specific button command.
                        switch (res.testResultCode)
                        {
                            // Codes 0x00 to 0x04 all map to "ok" with the OK status and differ
                            // only in the description key they look up.
                            case 0x00:

                                batteryresultview = "ok";
                                BatteryStatusText = HCSettings.getResourceTranslation("strHealthValueOK");
                                BatteryDescText = HCSettings.getResourceTranslation("strMsgOK");
                                // Runs after the description is set; it does nothing in advanced
                                // mode and otherwise may reveal the purchase button.
                                setLinkMessage(res);
                                // The slot-1 handler reads the first entry of the settings' result
                                // list and the slot-2 handler the second, not the result passed to
                                // this constructor.
                                if (battindex == 1)
                                {
                                    BatteryButtonCommand = new RelayCommand(new Action<object>(lnk1Bat1_Click));
                                }
                                else if (battindex == 2)
                                {
                                    BatteryButtonCommand = new RelayCommand(new Action<object>(lnk1Bat2_Click));

                                }
                                break;


                            case 0x01:

                                batteryresultview = "ok";
                                BatteryStatusText = HCSettings.getResourceTranslation("strHealthValueOK");
                                BatteryDescText = HCSettings.getResourceTranslation("strMsgOKNoAC");
                                setLinkMessage(res);
                                if (battindex == 1)
                                {
                                    BatteryButtonCommand = new RelayCommand(new Action<object>(lnk1Bat1_Click));
                                }
                                else if (battindex == 2)
                                {
                                    BatteryButtonCommand = new RelayCommand(new Action<object>(lnk1Bat2_Click));

                                }
                                break;


                            case 0x03:

                                batteryresultview = "ok";
                                BatteryStatusText = HCSettings.getResourceTranslation("strHealthValueOK");
                                BatteryDescText = HCSettings.getResourceTranslation("strMsgOKTemp");
                                setLinkMessage(res);
                                if (battindex == 1)
                                {
                                    BatteryButtonCommand = new RelayCommand(new Action<object>(lnk1Bat1_Click));
                                }
                                else if (battindex == 2)
                                {
                                    BatteryButtonCommand = new RelayCommand(new Action<object>(lnk1Bat2_Click));

                                }
                                break;


                            case 0x02:

                                batteryresultview = "ok";
                                BatteryStatusText = HCSettings.getResourceTranslation("strHealthValueOK");
                                BatteryDescText = HCSettings.getResourceTranslation("strMsgOKMulti");
                                setLinkMessage(res);
                                if (battindex == 1)
                                {
                                    BatteryButtonCommand = new RelayCommand(new Action<object>(lnk1Bat1_Click));
                                }
                                else if (battindex == 2)
                                {
                                    BatteryButtonCommand = new RelayCommand(new Action<object>(lnk1Bat2_Click));

                                }
                                break;

                            case 0x04:
                                batteryresultview = "ok";
                                BatteryStatusText = HCSettings.getResourceTranslation("strHealthValueOK");
                                BatteryDescText = HCSettings.getResourceTranslation("strMsgOKDeep");
                                setLinkMessage(res);
                                if (battindex == 1)
                                {
                                    BatteryButtonCommand = new RelayCommand(new Action<object>(lnk1Bat1_Click));
                                }
                                else if (battindex == 2)
                                {
                                    BatteryButtonCommand = new RelayCommand(new Action<object>(lnk1Bat2_Click));

                                }
                                break;
                            // Codes 0x20–0x24 are the only group wired to the lnk2 handlers, which
                            // open a calibration page rather than a redirect.
                            case 0x20:
                            case 0x21:
                            case 0x22:
                            case 0x23:
                            case 0x24:
                                batteryresultview = "poor";
                                BatteryStatusText = HCSettings.getResourceTranslation("strHealthValueCalibrate");
                                BatteryDescText = HCSettings.getResourceTranslation("strMsgCalibrate");
                                setLinkMessage(res);
                                if (battindex == 1)
                                {
                                    BatteryButtonCommand = new RelayCommand(new Action<object>(lnk2Bat1_Click));
                                }
                                else if (battindex == 2)
                                {
                                    BatteryButtonCommand = new RelayCommand(new Action<object>(lnk2Bat2_Click));

                                }
                                break;

                            case 0x30:
                            case 0x31:
                            case 0x32:
                            case 0x33:
                            case 0x34:
                                batteryresultview = "poor";
                                BatteryStatusText = HCSettings.getResourceTranslation("strHealthValueWeak");
                                // Whether the battery is in warranty only changes which
                                // description key is looked up; status and command are the same
                                // either way.
                                if (HCSettings.inWarranty(res))
                                {
                                    BatteryDescText = HCSettings.getResourceTranslation("strMsgWeakInWarranty");
                                }
                                else
                                {
                                    BatteryDescText = HCSettings.getResourceTranslation("strMsgWeakNotInWarranty");
                                }
                                setLinkMessage(res);
                                if (battindex == 1)
                                {
                                    BatteryButtonCommand = new RelayCommand(new Action<object>(lnk1Bat1_Click));
                                }
                                else if (battindex == 2)
                                {
                                    BatteryButtonCommand = new RelayCommand(new Action<object>(lnk1Bat2_Click));

                                }
                                break;
                            // Codes 0x40–0x47 form the only group that calls setWarrantyMessage
                            // from the constructor, and only in basic mode.
                            case 0x40:
                            case 0x41:
                            case 0x42:
                            case 0x43:
                            case 0x44:
                            case 0x45:
                            case 0x46:
                            case 0x47:
                                batteryresultview = "fail";
                                BatteryStatusText = HCSettings.getResourceTranslation("strHealthValueReplace");

                                if (HCSettings.inWarranty(res))
                                {
                                    BatteryDescText = HCSettings.getResourceTranslation("strMsgReplaceInWarranty");
                                }
                                else
                                {
                                    BatteryDescText = HCSettings.getResourceTranslation("strMsgReplaceOutOfWarranty");
                                }
                                setLinkMessage(res);
                                if (battindex == 1)
                                {
                                    BatteryButtonCommand = new RelayCommand(new Action<object>(lnk1Bat1_Click));
                                }
                                else if (battindex == 2)
                                {
                                    BatteryButtonCommand = new RelayCommand(new Action<object>(lnk1Bat2_Click));
                                }
                                // In advanced mode setadvancedModeText has already appended the
                                // warranty identifier, so calling again here would append a second
                                // suffix.
                                if (!advancedMode)
                                {
                                    setWarrantyMessage(res);
                                }
                                break;

                            // Codes 0x70–0x74 pick the description by warranty state like the weak
                            // group, but add no warranty identifier in basic mode.
                            case 0x70:
                            case 0x71:
                            case 0x72:
                            case 0x73:
                            case 0x74:
                                batteryresultview = "fail";
                                BatteryStatusText = HCSettings.getResourceTranslation("strHealthValueVeryWeak");
                                if (HCSettings.inWarranty(res))
                                {
                                    BatteryDescText = HCSettings.getResourceTranslation("strMsgVeryWeakInWarranty");
                                }
                                else
                                {
                                    BatteryDescText = HCSettings.getResourceTranslation("strMsgVeryWeakNotInWarranty");
                                }
                                setLinkMessage(res);
                                if (battindex == 1)
                                {
                                    BatteryButtonCommand = new RelayCommand(new Action<object>(lnk1Bat1_Click));
                                }
                                else if (battindex == 2)
                                {
                                    BatteryButtonCommand = new RelayCommand(new Action<object>(lnk1Bat2_Click));
                                }
                                break;

                            // No setLinkMessage call and no command are set for 0x60, so the
                            // purchase button stays Hidden and the button has no action.
                            case 0x60:
                                batteryresultview = "unknown";
                                BatteryStatusText = HCSettings.getResourceTranslation("strNoBattery");
                                BatteryDescText = HCSettings.getResourceTranslation("strMsgNoBatteryPrimary");
                                break;
                            // setLinkMessage is called for 0x90–0x95 but has no case for them, so
                            // the purchase button stays as it was; no command is assigned.
                            case 0x90:
                            case 0x91:
                            case 0x92:
                            case 0x93:
                            case 0x94:
                            case 0x95:
                                batteryresultview = "unknown";
                                BatteryStatusText = HCSettings.getResourceTranslation("COMMON_Unknown");
                                BatteryDescText = HCSettings.getResourceTranslation("strMsgUnknown");
                                setLinkMessage(res);
                                break;

                            // Any code not listed, including 0x05–0x1F, 0x25–0x2F and so on, gets
                            // the error text but still gets a redirect command.
                            default:
                                batteryresultview = "unknown";
                                BatteryStatusText = HCSettings.getResourceTranslation("COMMON_Unknown");
                                BatteryDescText = HCSettings.getResourceTranslation("strMsgError");
                                setLinkMessage(res);
                                if (battindex == 1)
                                {
                                    BatteryButtonCommand = new RelayCommand(new Action<object>(lnk1Bat1_Click));
                                }
                                else if (battindex == 2)
                                {
                                    BatteryButtonCommand = new RelayCommand(new Action<object>(lnk1Bat2_Click));
                                }
                                break;
                        }

                        // Shows the raw code in uppercase hex. Example: code 0x43 turns a
                        // translated status "S" into "S (43)".
                        if (advancedMode)
                        {
                            BatteryStatusText = BatteryStatusText + " (" + res.testResultCode.ToString("X") + ")";
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Forces the basic view so no half-filled detail panel shows, whatever state the
                // exception left behind.
                AdvanceModeVisibility = Visibility.Collapsed;
                BasicModeVisibility = Visibility.Visible;
                failresult = csSettings.BATTERY_UI_FAIL;
                batteryresultview = "unknown";
                BatteryStatusText = HCSettings.getResourceTranslation("COMMON_Unknown");
                BatteryDescText = HCSettings.getResourceTranslation("strMsgError");
                if (res != null)
                {
                    // Writes the failure code back into the caller's result object, so anything
                    // reading it later sees that code instead of the original one.
                    res.testResultCode = csSettings.BATTERY_UI_FAIL;
                }
                // advancedMode is still false if the exception came from reading the application
                // flag, so in that case no suffix is added.
                if (advancedMode)
                {
                    // Unlike the normal path, this suffix has no space before the opening
                    // parenthesis.
                    BatteryStatusText = BatteryStatusText + "(" + failresult.ToString("X") + ")";
                }
            }
        }

        //This function sets the message text based on test result
        private void setLinkMessage(BCResults res)
        {
            // Any exception from the settings calls is swallowed, leaving the purchase button and
            // its text as they were before the call.
            try
            {
                // Only basic mode adjusts the purchase button; in advanced mode it is either
                // collapsed by the constructor or left Hidden.
                if (!advancedMode)
                {
                    switch (res.testResultCode)
                    {
                        case 0x00:
                        case 0x01:
                        case 0x02:
                        case 0x03:
                            // The accessories offer is shown only when the region check passes;
                            // otherwise the button stays Hidden and the text null.
                            if (HCSettings.isUS_EMEA_CA())
                            {
                                PurchaseButtonVisibility = Visibility.Visible;
                                PurchaseBatteryDesc = HCSettings.getResourceTranslation("strFulfillmentAccessories");
                            }
                            break;
                        case 0x30:
                        case 0x31:
                        case 0x32:
                        case 0x33:
                        case 0x40:
                        case 0x41:
                        case 0x42:
                        case 0x43:
                        case 0x44:
                        case 0x45:
                        case 0x46:
                        case 0x47:

                            // Exactly one of the two region-gated ifs can match, because they test
                            // opposite warranty states. Example: a 0x42 result in a passing region
                            // shows the purchase-replacement text when out of warranty and the
                            // replacement text when in warranty.
                            if (HCSettings.isUS_EMEA_CA() && (!HCSettings.inWarranty(res)))
                            {
                                PurchaseButtonVisibility = Visibility.Visible;
                                PurchaseBatteryDesc = HCSettings.getResourceTranslation("strFulfillmentPurchReplacement");
                            }

                            if (HCSettings.isUS_EMEA_CA() && HCSettings.inWarranty(res))
                            {
                                PurchaseButtonVisibility = Visibility.Visible;
                                PurchaseBatteryDesc = HCSettings.getResourceTranslation("strFulfillmentReplacement");
                            }
                            break;

                        // The calibration text is shown with no region check, unlike every other
                        // group here.
                        case 0x20:
                        case 0x21:
                        case 0x22:
                        case 0x23:
                        case 0x24:
                            PurchaseButtonVisibility = Visibility.Visible;
                            PurchaseBatteryDesc = HCSettings.getResourceTranslation("strMsgCalibrateLearn");
                            break;

                        case 0x70:
                        case 0x71:
                        case 0x72:
                        case 0x73:
                        case 0x74:
                            // Very weak results offer the purchase text regardless of warranty
                            // state, unlike the 0x30 and 0x40 groups above.
                            if (HCSettings.isUS_EMEA_CA())
                            {
                                PurchaseButtonVisibility = Visibility.Visible;
                                PurchaseBatteryDesc = HCSettings.getResourceTranslation("strFulfillmentPurchReplacement");
                            }
                            break;

                        case 0x60:
                            // Shown only when the result's device instance is 1 and the region
                            // check passes.
                            if (res.deviceInstance == 1 && HCSettings.isUS_EMEA_CA())
                            {
                                PurchaseButtonVisibility = Visibility.Visible;
                                PurchaseBatteryDesc = HCSettings.getResourceTranslation("strMessagePurchaseSecond");
                            }
                            break;
                        // Unlisted codes leave the purchase button and text untouched.
                        default:
                            break;
                    }//end switch
                }//end if !advancedMode
            }
            catch { }
        }

        //This function sets the warranty ID based on the test result
        private void setWarrantyMessage(BCResults res)
        {
            // A fresh warranty object is created on every call; it is only used to generate an ID
            // in the in-warranty branch.
            HP.SupportFramework.HPSFWarranty.HPWarranty myWarranty = new HP.SupportFramework.HPSFWarranty.HPWarranty();

            // This unboxing is outside any try here, so a missing or non-bool property throws to
            // the caller: setadvancedModeText swallows it, and the constructor's catch turns it
            // into the error view.
            bool serviceMode = (bool)Application.Current.Properties["serviceMode"];

            switch (res.testResultCode)
            {
                case 0x00:
                case 0x01:
                case 0x02:
                case 0x03:
                case 0x20:
                case 0x21:
                case 0x22:
                case 0x23:
                case 0x24:
                {
                    // Service mode with a spare-eligible battery appends "SOK" with no leading
                    // space; otherwise advanced mode appends " OK". In basic mode this branch is
                    // never reached from the constructor, which only calls this method for
                    // 0x40–0x47.
                    if (serviceMode && HCSettings.canBeSpare(res))
                    {
                        BatteryWarrantyIdDesc += "SOK";
                        BatteryWarrantyIdVisibility = System.Windows.Visibility.Visible;
                    }
                    else if (advancedMode)
                    {
                        BatteryWarrantyIdDesc += " OK";
                        BatteryWarrantyIdVisibility = System.Windows.Visibility.Visible;
                    }
                    break;
                }
                    
                case 0x30:
                case 0x31:
                case 0x32:
                case 0x33:
                case 0x34:
                case 0x40:
                case 0x41:
                case 0x42:
                case 0x43:
                case 0x44:
                case 0x45:
                case 0x46:
                case 0x47:
                case 0x70:
                case 0x71:
                case 0x72:
                case 0x73:
                case 0x74:
                {
                    // Warranty state is read once and decides between a generated ID and one of
                    // the two fixed suffixes.
                    bool inwarranty = HCSettings.inWarranty(res);
                    int warrantytype = res.warrantyType;
                    if (inwarranty)
                    {
                        ushort product;
                        product = 0x0601;
                        // Device instance 1 selects the second product code; every other instance
                        // keeps the first.
                        if (res.deviceInstance == 1)
                        {
                            product = 0x0602;
                        }
                        // The ID is generated from the product code and the warranty start date,
                        // with year, month and day each cast to UInt16, and appended after a
                        // space.
                        BatteryWarrantyIdDesc = BatteryWarrantyIdDesc+" "+myWarranty.getWarrantyID(product, (UInt16)HCSettings.WarrantyStartDate.Year, (UInt16)HCSettings.WarrantyStartDate.Month, (UInt16)HCSettings.WarrantyStartDate.Day);
                    }
                    else if (warrantytype == 0 || warrantytype == 1 || warrantytype > 1)
                    {
                        BatteryWarrantyIdDesc += " REOOW";
                    }
                    else
                    {
                        BatteryWarrantyIdDesc += " N/A";
                    }
                    // Visible for every code in this group whatever branch ran, so the label plus
                    // suffix is always shown for these results.
                    BatteryWarrantyIdVisibility = System.Windows.Visibility.Visible;
                    break;
                }

                // Codes outside both groups leave the text and visibility unchanged.
                default:
                    break;
            }
        }
        //Battery button command handler, not used
        public void BatteryButtonCommandHandler(object sender)
        {
        }
        /// <summary>
        /// Slot-1 button handler: decides a redirect target from the first entry of the settings'
        /// result list and passes product info, language and country to the settings' redirect. Any
        /// exception, such as a missing list entry or short product info array, is swallowed and
        /// the click does nothing.
        /// </summary>
        private void lnk1Bat1_Click(object sender)

        {
            try
            {
                
                // Lowercased so both parts are lowercase. Example: "XX-YY" becomes "xx-yy", giving
                // country "xx" from before the first dash and language "yy" from after the last
                // dash.
                string aslLanguage = HCSettings.getAslLanguage();
                aslLanguage = aslLanguage.ToLower();
                
                //get the country code for the url
                string country = aslLanguage.Substring(0, aslLanguage.IndexOf("-"));
                //Get the language for the url
                string language = aslLanguage.Substring(aslLanguage.LastIndexOf("-")+1);
                // Needs at least two entries; both are passed through convert before each
                // redirect.
                string[] prodinfo = HCSettings.getProductInfo();
                BCResults firstresult = HCSettings.Results[0];
                // Target by code: OK codes open accessories, weak and very weak codes open
                // replacement purchase, and failed codes open contact when in warranty or
                // replacement purchase otherwise; codes not listed open nothing.
                switch (firstresult.testResultCode)
                {
                    case 0x00:
                    case 0x01:
                    case 0x02:
                    case 0x03:
                        HCSettings.redirect(HCSettings.convert(prodinfo[0]), HCSettings.convert(prodinfo[1]), language, country, "BuyAccessories");
                        break;

                    case 0x30:
                    case 0x31:
                    case 0x32:
                    case 0x33:
                        HCSettings.redirect(HCSettings.convert(prodinfo[0]), HCSettings.convert(prodinfo[1]), language, country, "BuyReplacementBattery");
                        break;

                    case 0x40:
                    case 0x41:
                    case 0x42:
                    case 0x43:
                    case 0x44:
                    case 0x45:
                    case 0x46:
                    case 0x47:
                        if (HCSettings.inWarranty(firstresult))
                        {
                            HCSettings.redirect(HCSettings.convert(prodinfo[0]), HCSettings.convert(prodinfo[1]), language, country, "contact");
                        }
                        else
                        {
                            HCSettings.redirect(HCSettings.convert(prodinfo[0]), HCSettings.convert(prodinfo[1]), language, country, "BuyReplacementBattery");
                        }
                        break;

                    case 0x70:
                    case 0x71:
                    case 0x72:
                    case 0x73:
                    case 0x74:

                        HCSettings.redirect(HCSettings.convert(prodinfo[0]), HCSettings.convert(prodinfo[1]), language, country, "BuyReplacementBattery");

                        break;

                    default:
                        break;
                }
            }
            catch {

            }
        }
        /// <summary>
        /// Slot-1 calibration handler: derives the folder that holds the content from the
        /// application path, then opens a calibration page chosen by the first result's calibration
        /// level.
        /// </summary>
        private void lnk2Bat1_Click(object sender)

        {
            try {
                string apppath = HCSettings.getAppPath();


                // Everything before this program's folder HPBatteryCheck is the solution path. If it is
                // missing, IndexOf returns -1, Substring throws, and the outer catch ignores the
                // click.
                string solutionpath = apppath.Substring(0, apppath.IndexOf("HPBatteryCheck"));
                // Quotes become spaces and are trimmed off. Example: a path text starting with a
                // quote such as "\"C:\Apps\" ends as C:\Apps\, and the content folder passed on is
                // C:\Apps\Content.
                solutionpath = solutionpath.Replace('"', ' ');
                solutionpath = solutionpath.Trim();

                try
                {
                    // Levels 1 to 4 map to Calibrate0 to Calibrate3; any other level, including 0,
                    // opens Calibrate0. Example: level 3 opens Calibrate2.
                    int calibrationLevel = HCSettings.Results[0].calibration;
                   
                    switch(calibrationLevel)
                    {
                        case 1:
                            HCSettings.launchSolutionViewer("Calibrate0", solutionpath + "Content");
                            break;
                        case 2:
                            HCSettings.launchSolutionViewer("Calibrate1", solutionpath + "Content");
                            break;
                        case 3:
                            HCSettings.launchSolutionViewer("Calibrate2", solutionpath + "Content");
                            break;
                        case 4:
                            HCSettings.launchSolutionViewer("Calibrate3", solutionpath + "Content");
                            break;
                        default:
                            HCSettings.launchSolutionViewer("Calibrate0", solutionpath + "Content");
                            break;
                    }
                }
                catch
                {
                    // Reached when reading the result or launching the viewer throws; it tries
                    // Calibrate0 once more, and a failure here is swallowed by the outer catch.
                    HCSettings.launchSolutionViewer("Calibrate0", solutionpath + "Content");
                }  
            }
            catch { }
        }
        /// <summary>
        /// Same as the slot-1 redirect handler but reads the second entry of the result list, and
        /// also sends code 0x60 to the accessories page; the variable named firstresult holds that
        /// second entry.
        /// </summary>
        private void lnk1Bat2_Click(object sender)

        {
            try
            {
                
                string aslLanguage = HCSettings.getAslLanguage();
                //get the country code for the url
                aslLanguage = aslLanguage.ToLower();
                // A language setting without a dash makes IndexOf return -1 and Substring throw,
                // so the click is ignored by the catch below.
                string country = aslLanguage.Substring(0, aslLanguage.IndexOf("-")); 
                //Get the language for the url
                string language = aslLanguage.Substring(aslLanguage.LastIndexOf("-") + 1);
                string[] prodinfo = HCSettings.getProductInfo();
                BCResults firstresult = HCSettings.Results[1];
                switch (firstresult.testResultCode)
                {
                    case 0x00:
                    case 0x01:
                    case 0x02:
                    case 0x03:
                        HCSettings.redirect(HCSettings.convert(prodinfo[0]), HCSettings.convert(prodinfo[1]), language, country, "BuyAccessories");
                        break;
                    case 0x60:
                        HCSettings.redirect(HCSettings.convert(prodinfo[0]), HCSettings.convert(prodinfo[1]), language, country, "BuyAccessories");
                        break;

                    case 0x30:
                    case 0x31:
                    case 0x32:
                    case 0x33:

                        HCSettings.redirect(HCSettings.convert(prodinfo[0]), HCSettings.convert(prodinfo[1]), language, country, "BuyReplacementBattery");
                        break;

                    case 0x40:
                    case 0x41:
                    case 0x42:
                    case 0x43:
                    case 0x44:
                    case 0x45:
                    case 0x46:
                    case 0x47:
                        if (HCSettings.inWarranty(firstresult))
                        {
                            HCSettings.redirect(HCSettings.convert(prodinfo[0]), HCSettings.convert(prodinfo[1]), language, country, "contact");
                        }
                        else
                        {
                            HCSettings.redirect(HCSettings.convert(prodinfo[0]), HCSettings.convert(prodinfo[1]), language, country, "BuyReplacementBattery");
                        }
                        break;

                    case 0x70:
                    case 0x71:
                    case 0x72:
                    case 0x73:
                    case 0x74:

                        HCSettings.redirect(HCSettings.convert(prodinfo[0]), HCSettings.convert(prodinfo[1]), language, country, "BuyReplacementBattery");

                        break;

                    default:
                        break;
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Same as the slot-1 calibration handler but the calibration level comes from the second
        /// entry of the result list.
        /// </summary>
        private void lnk2Bat2_Click(object sender)

        {
            try
            {
                string apppath = HCSettings.getAppPath();


                // As in the slot-1 handler, a path without the program folder name makes Substring
                // throw and the click is ignored.
                string solutionpath = apppath.Substring(0, apppath.IndexOf("HPBatteryCheck"));
                solutionpath = solutionpath.Replace('"', ' ');
                solutionpath = solutionpath.Trim();

                try
                {
                    int calibrationLevel = HCSettings.Results[1].calibration;

                    switch (calibrationLevel)
                    {
                        case 1:
                            HCSettings.launchSolutionViewer("Calibrate0", solutionpath + "Content");
                            break;
                        case 2:
                            HCSettings.launchSolutionViewer("Calibrate1", solutionpath + "Content");
                            break;
                        case 3:
                            HCSettings.launchSolutionViewer("Calibrate2", solutionpath + "Content");
                            break;
                        case 4:
                            HCSettings.launchSolutionViewer("Calibrate3", solutionpath + "Content");
                            break;
                        default:
                            HCSettings.launchSolutionViewer("Calibrate0", solutionpath + "Content");
                            break;
                    }
                }
                catch
                {
                    HCSettings.launchSolutionViewer("Calibrate0", solutionpath + "Content");
                }
            }
            catch { }
        }
        /// <summary>
        /// Raises a change notice so a bound button reacts when setLinkMessage or the constructor
        /// changes it after binding.
        /// </summary>
        public Visibility PurchaseButtonVisibility
        {
            get { return purchasebuttonvisibility; }
            set
            {
                purchasebuttonvisibility = value;
                OnPropertyChanged("PurchaseButtonVisibility");
            }
        }
        /// <summary>
        /// Notifying property; setWarrantyMessage is the only code here that sets it Visible.
        /// </summary>
        public Visibility BatteryWarrantyIdVisibility
        {
            get { return batterywarrantyidvisibility; }
            set
            {
                batterywarrantyidvisibility = value;
                OnPropertyChanged("BatteryWarrantyIdVisibility");
            }
        }
        //Visibility of the advanced mode details
        public Visibility AdvanceModeVisibility
        {
            get { return advancemodevisibility; }
            set
            {
                advancemodevisibility = value;
                OnPropertyChanged("AdvanceModeVisibility");
            }
        }
        /// <summary>
        /// Set opposite to AdvanceModeVisibility in the constructor and its catch, so one of the
        /// two panels is shown.
        /// </summary>
        public Visibility BasicModeVisibility
        {
            get { return basicmodevisibility; }
            set
            {
                basicmodevisibility = value;
                OnPropertyChanged("BasicModeVisibility");
            }
        }

        /// <summary>
        /// Backed by the same field the constructor writes directly, so those writes raise no
        /// change notice.
        /// </summary>
        public Visibility Battery1ChargeVisibility
        {
            get { return battery1chargevisibility; }
            set
            {
                battery1chargevisibility = value;
                OnPropertyChanged("Battery1ChargeVisibility");
            }
        }

        /// <summary>
        /// Fills the detail strings for slot 1 or 2, only for codes below 0x60 or in 0x70–0x7F. The
        /// two slots differ: slot 1 still fills text for code -99999 but skips the charge
        /// percentage and shows AC power as translated yes or no, while slot 2 skips everything for
        /// -99999 and shows the raw AC power text. Exceptions are swallowed, so a failure leaves
        /// later fields unset.
        /// </summary>
        public void setadvancedModeText(int choice,BCResults res)
        {
            try
            {
                //Calculate battery age 
                if (choice == 1)
                {


                    // Same range test as the constructor uses to show the detail panel.
                    if (res.testResultCode < 0x60 || (res.testResultCode >= 0x70 && res.testResultCode < 0x80))
                    {
                        // A return of -1 is shown as N/A below; any other value is printed as a
                        // count of days.
                        int batAge = HCSettings.getBatteryAge(res);
                        // Inside the outer range this only excludes -99999, which is below 0x60
                        // and so passes the first test.
                        if ((res.testResultCode < 0x90) && (res.testResultCode != -99999))
                        {
                            // Math.Round with no mode rounds halves to even. Example: 84.5 becomes
                            // 84 and 85.5 becomes 86, shown as "86%".
                            double chargeCapacity = Math.Round(res.chargeCapacity);
                            txtChargeCapacityValue = chargeCapacity.ToString() + "%";
                        }
                        // Types 0 to 3 print the translated label and the digit; -99999 prints NA;
                        // any other value, such as 5, prints the long-life label.
                        if (res.warrantyType == 0)
                        {
                            txtSvc1WarrantyLength = HCSettings.getResourceTranslation("strWarrantyType") + " 0";
                        }
                        else if (res.warrantyType == 1)
                        {
                            txtSvc1WarrantyLength = HCSettings.getResourceTranslation("strWarrantyType") + " 1";
                        }
                        else if (res.warrantyType == 2)
                        {
                            txtSvc1WarrantyLength = HCSettings.getResourceTranslation("strWarrantyType") + " 2";
                        }
                        else if (res.warrantyType == 3)
                        {
                            txtSvc1WarrantyLength = HCSettings.getResourceTranslation("strWarrantyType") + " 3";
                        }
                        else if (res.warrantyType == -99999)
                        {
                            txtSvc1WarrantyLength = "NA";
                        }
                        else
                        {
                            txtSvc1WarrantyLength = HCSettings.getResourceTranslation("strWarrantyType") + " " + HCSettings.getResourceTranslation("strLongLife");
                        }

                        // When the design cycle count is the -99999 marker only the current count
                        // is shown; otherwise both are. Example: 312 and 1000 give "312 / 1000".
                        if (setAdvancedValue(res.DesignCycleCount, false) == "NA")
                        {
                            txtSvc1CycleCount = HCSettings.getResourceTranslation("strSvcCycleCount") + " " + setAdvancedValue(res.cycleCount, false);
                        }
                        else
                        {
                            txtSvc1CycleCount = HCSettings.getResourceTranslation("strSvcCycleCount") + " " + setAdvancedValue(res.cycleCount, false) + " / " + setAdvancedValue(res.DesignCycleCount, false);
                        }
                        // A null or empty manufacturer name shows as NA.
                        txtSvc1Manufacturer = HCSettings.getResourceTranslation("strSvcManufacturer") + " " + setAdvancedValue(res.manufacturerName);

                        if (batAge == -1)
                        {
                            txtSvc1MfgDate = HCSettings.getResourceTranslation("strBatteryAge") + " N/A";
                        }
                        else
                        {
                            txtSvc1MfgDate = HCSettings.getResourceTranslation("strBatteryAge") + " " + batAge + " " + HCSettings.getResourceTranslation("unitDays");
                        }

                        txtSvc1SerialNumber = HCSettings.getResourceTranslation("strSvcSerialNumber") + " " + setAdvancedValue(res.serialNumber);
                        txtSvc1Temperature = HCSettings.getResourceTranslation("strSvcTemperature") + " " + setAdvancedValue(res.temperature, HCSettings.getResourceTranslation("unitDegrees"));
                        txtSvc1DesignCapacity = HCSettings.getResourceTranslation("strSvcDesignCapacity") + " " + setAdvancedValue(res.designCapacity, HCSettings.getResourceTranslation("unitmAH"));
                        // Reuses the charge percentage set above, so that assignment must run
                        // first.
                        txtSvc1FullChargeCapacity = HCSettings.getResourceTranslation("strSvcFullChargeCapacity") + " " + setAdvancedValue(res.fullChargeCapacity, HCSettings.getResourceTranslation("unitmAH")) + " (" + txtChargeCapacityValue + ")";
                        txtSvc1RemainingCapacity = HCSettings.getResourceTranslation("strSvcRemainingCapacity") + " " + setAdvancedValue(res.remainingCapacity, HCSettings.getResourceTranslation("unitmAH"));
                        // Resets the warranty text to the bare label so the setWarrantyMessage
                        // call at the end appends to a fresh value, not to text from an earlier
                        // call.
                        BatteryWarrantyIdDesc = HCSettings.getResourceTranslation("strFailureID");

                        // The int overload with units drops the unit when the value is the -99999
                        // marker, giving just NA.
                        txtSvc1Current = HCSettings.getResourceTranslation("strSvcCurrent") + " " + setAdvancedValue(res.current, false, HCSettings.getResourceTranslation("unitmA"));
                        txtSvc1TerminalVoltage = HCSettings.getResourceTranslation("strSvcTerminalVoltage") + " " + setAdvancedValue(res.voltage, HCSettings.getResourceTranslation("unitmV"));
                        txtSvc1DesignVoltage = HCSettings.getResourceTranslation("strSvcDesignVoltage") + " " + setAdvancedValue(res.designVoltage, HCSettings.getResourceTranslation("unitmV"));
                        txtSvc1CellVoltage1 = HCSettings.getResourceTranslation("strSvcCellVoltage1") + " " + setAdvancedValue(res.cellVoltage1, HCSettings.getResourceTranslation("unitmV"));
                        txtSvc1CellVoltage2 = HCSettings.getResourceTranslation("strSvcCellVoltage2") + " " + setAdvancedValue(res.cellVoltage2, HCSettings.getResourceTranslation("unitmV"));
                        txtSvc1CellVoltage3 = HCSettings.getResourceTranslation("strSvcCellVoltage3") + " " + setAdvancedValue(res.cellVoltage3, HCSettings.getResourceTranslation("unitmV"));
                        txtSvc1CellVoltage4 = HCSettings.getResourceTranslation("strSvcCellVoltage4") + " " + setAdvancedValue(res.cellVoltage4, HCSettings.getResourceTranslation("unitmV"));
                        // Status is printed in uppercase hex. Example: 192 shows as "C0".
                        txtSvc1Status = HCSettings.getResourceTranslation("strSvcStatus") + " " + setAdvancedValue(res.batteryStatus, true);
                        // A null AC power string throws here; the catch then leaves the assembly
                        // number and warranty text unset.
                        if (res.acPowerOn.ToLower() == "true")
                        {
                            txtSvc1ACPower = HCSettings.getResourceTranslation("strSvcACPower") + " " + HCSettings.getResourceTranslation("COMMON_Yes");
                        }
                        else
                        {
                            txtSvc1ACPower = HCSettings.getResourceTranslation("strSvcACPower") + " " + HCSettings.getResourceTranslation("COMMON_No");
                        }
                        // The assembly number is shown only when it starts with "6"; anything else
                        // shows NA.
                        txtSvc1AssemblyNumber = HCSettings.getResourceTranslation("strCTNumber") + " " + setCTValue(res.batteryCTNumber);
                        // Runs last so the warranty suffix is appended to the label set above.
                        setWarrantyMessage(res);

                    }
                }//end if index ==1
                if (choice == 2)
                {
                    if (res.testResultCode < 0x60 || (res.testResultCode >= 0x70 && res.testResultCode < 0x80))
                    {
                        // For slot 2 the -99999 marker skips the whole block, leaving every detail
                        // string null.
                        if ((res.testResultCode != -99999))
                        {
                            int batAge = HCSettings.getBatteryAge(res);
                            double chargeCapacity = Math.Round(res.chargeCapacity);
                            txtChargeCapacityValue = chargeCapacity.ToString() + "%";
                            if (res.warrantyType == 0)
                            {
                                txtSvc1WarrantyLength = HCSettings.getResourceTranslation("strWarrantyType") + " 0";
                            }
                            else if (res.warrantyType == 1)
                            {
                                txtSvc1WarrantyLength = HCSettings.getResourceTranslation("strWarrantyType") + " 1";
                            }
                            else if (res.warrantyType == 2)
                            {
                                txtSvc1WarrantyLength = HCSettings.getResourceTranslation("strWarrantyType") + " 2";
                            }
                            else if (res.warrantyType == 3)
                            {
                                txtSvc1WarrantyLength = HCSettings.getResourceTranslation("strWarrantyType") + " 3";
                            }
                            else if (res.warrantyType == -99999)
                            {
                                txtSvc1WarrantyLength = "NA";
                            }
                            else
                            {
                                txtSvc1WarrantyLength = HCSettings.getResourceTranslation("strWarrantyType") + " " + HCSettings.getResourceTranslation("strLongLife");
                            }

                            if (setAdvancedValue(res.DesignCycleCount, false) == "NA")
                            {
                                txtSvc1CycleCount = HCSettings.getResourceTranslation("strSvcCycleCount") + " " + setAdvancedValue(res.cycleCount, false);
                            }
                            else
                            {
                                txtSvc1CycleCount = HCSettings.getResourceTranslation("strSvcCycleCount") + " " + setAdvancedValue(res.cycleCount, false) + " / " + setAdvancedValue(res.DesignCycleCount, false);
                            }
                            txtSvc1Manufacturer = HCSettings.getResourceTranslation("strSvcManufacturer") + " " + setAdvancedValue(res.manufacturerName);


                            if (batAge == -1)
                            {
                                txtSvc1MfgDate = HCSettings.getResourceTranslation("strBatteryAge") + " N/A";
                            }
                            else
                            {
                                txtSvc1MfgDate = HCSettings.getResourceTranslation("strBatteryAge") + " " + batAge + " " + HCSettings.getResourceTranslation("unitDays");
                            }

                            txtSvc1SerialNumber = HCSettings.getResourceTranslation("strSvcSerialNumber") + " " + setAdvancedValue(res.serialNumber);
                            txtSvc1Temperature = HCSettings.getResourceTranslation("strSvcTemperature") + " " + setAdvancedValue(res.temperature, HCSettings.getResourceTranslation("unitDegrees"));
                            txtSvc1DesignCapacity = HCSettings.getResourceTranslation("strSvcDesignCapacity") + " " + setAdvancedValue(res.designCapacity, HCSettings.getResourceTranslation("unitmAH"));
                            txtSvc1FullChargeCapacity = HCSettings.getResourceTranslation("strSvcFullChargeCapacity") + " " + setAdvancedValue(res.fullChargeCapacity, HCSettings.getResourceTranslation("unitmAH")) + " (" + txtChargeCapacityValue + ")";
                            txtSvc1RemainingCapacity = HCSettings.getResourceTranslation("strSvcRemainingCapacity") + " " + setAdvancedValue(res.remainingCapacity, HCSettings.getResourceTranslation("unitmAH"));
                            BatteryWarrantyIdDesc = HCSettings.getResourceTranslation("strFailureID");

                            txtSvc1Current = HCSettings.getResourceTranslation("strSvcCurrent") + " " + setAdvancedValue(res.current, false, HCSettings.getResourceTranslation("unitmA"));
                            txtSvc1TerminalVoltage = HCSettings.getResourceTranslation("strSvcTerminalVoltage") + " " + setAdvancedValue(res.voltage, HCSettings.getResourceTranslation("unitmV"));
                            txtSvc1DesignVoltage = HCSettings.getResourceTranslation("strSvcDesignVoltage") + " " + setAdvancedValue(res.designVoltage, HCSettings.getResourceTranslation("unitmV"));
                            txtSvc1CellVoltage1 = HCSettings.getResourceTranslation("strSvcCellVoltage1") + " " + setAdvancedValue(res.cellVoltage1, HCSettings.getResourceTranslation("unitmV"));
                            txtSvc1CellVoltage2 = HCSettings.getResourceTranslation("strSvcCellVoltage2") + " " + setAdvancedValue(res.cellVoltage2, HCSettings.getResourceTranslation("unitmV"));
                            txtSvc1CellVoltage3 = HCSettings.getResourceTranslation("strSvcCellVoltage3") + " " + setAdvancedValue(res.cellVoltage3, HCSettings.getResourceTranslation("unitmV"));
                            txtSvc1CellVoltage4 = HCSettings.getResourceTranslation("strSvcCellVoltage4") + " " + setAdvancedValue(res.cellVoltage4, HCSettings.getResourceTranslation("unitmV"));
                            txtSvc1Status = HCSettings.getResourceTranslation("strSvcStatus") + " " + setAdvancedValue(res.batteryStatus, true);

                            // Shows the raw AC power text, or NA when it is null or empty, instead
                            // of a translated yes or no.
                            txtSvc1ACPower = HCSettings.getResourceTranslation("strSvcACPower") + " " + setAdvancedValue(res.acPowerOn);

                            txtSvc1AssemblyNumber = HCSettings.getResourceTranslation("strCTNumber") + " " + setCTValue(res.batteryCTNumber);
                            setWarrantyMessage(res);
                        }
                    }
                }//end if index ==2
            }
            catch { }
        }//end setadvanced()

        /// <summary>
        /// Null or empty gives NA without units; otherwise value, space and units. Example: "4200"
        /// with a unit text U gives "4200 U".
        /// </summary>
        private string setAdvancedValue(string value, string units)
        {
            if ((value == null) || (value == ""))
            {
                return "NA";
            }
            return value + " " + units;
        }

        private string setAdvancedValue(string value)
        {
            if ((value == null) || (value == ""))
            {
                return "NA";
            }
            return value;
        }

        /// <summary>
        /// Null, empty or any text not starting with "6" gives NA. Example: "6A12" is returned as
        /// is, "7A12" gives NA.
        /// </summary>
        private string setCTValue(string value)
        {
            if (value == null)
            {
                return "NA";
            }
            if (!value.StartsWith("6"))
            {
                return "NA";
            }
            return value;
        }

        /// <summary>
        /// -99999 marks a missing reading and gives NA; otherwise decimal, or uppercase hex when
        /// isHex is set. Example: 255 gives "255" or "FF".
        /// </summary>
        private string setAdvancedValue(int value, bool isHex)
        {
            if (value == -99999)
            {
                return "NA";
            }
            else
            {
                if (isHex)
                {
                    return value.ToString("X");
                }
                else
                {
                    return value.ToString();
                }
            }
        }

        /// <summary>
        /// Same as the two-argument form with units appended after a space; the NA case has no
        /// units. Example: 1500, not hex, unit text U gives "1500 U".
        /// </summary>
        private string setAdvancedValue(int value, bool isHex, string units)
        {
            if (value == -99999)
            {
                return "NA";
            }
            else
            {
                if (isHex)
                {
                    return value.ToString("X") + " " + units;
                }
                else
                {
                    return value.ToString() + " " + units;
                }
            }
        }



        //Properties for the Battery Component

        public string TestResultText
        {
            get { return testresulttext; }
            set { testresulttext = value; }
        }

        /// <summary>
        /// Plain property with no change notice; the constructor sets it before any binding, and
        /// later assignments won't refresh a view already bound.
        /// </summary>
        public string BatteryDescText
        {
            get { return batterydesctext; }
            set { batterydesctext = value; }
        }
        public string BatteryStatusText
        {
            get { return batterystatustext; }
            set { batterystatustext = value; }
        }

        public string FailureValue
        {
            get { return failurevalue; }
            set { failurevalue = value; }
        }

        /// <summary>
        /// Holds the keyword chosen in the constructor; no change notice is raised.
        /// </summary>
        public string BatteryResultView
        {
            get { return batteryresultview; }
            set { batteryresultview = value; }

        }

        public int BatteryIndex
        {
            get { return batteryindex; }
            set { batteryindex = value; }
        }
        public string PurchaseBatteryDesc
        {
            get { return purchasebatterydesc; }
            set { purchasebatterydesc = value; }
        }
        /// <summary>
        /// Not notifying; setadvancedModeText and setWarrantyMessage build it with repeated
        /// concatenation, so each call appends to what is already there.
        /// </summary>
        public string BatteryWarrantyIdDesc
        {
            get { return batterywarrantyiddesc; }
            set { batterywarrantyiddesc = value; }
        }
        public string BatteryIndexDesc
        {
            get { return batteryindexdesc; }
            set { batteryindexdesc = value; }
        }

        /// <summary>
        /// Each detail property raises a change notice with its own name, which the view's bindings
        /// must match exactly.
        /// </summary>
        public string txtSvc1WarrantyLength
        {
            get { return txtsvc1warrantylength; }
            set
            {
                txtsvc1warrantylength = value;
                OnPropertyChanged("txtSvc1WarrantyLength");
            }

        }
        public string txtSvc1TerminalVoltage
        {
            get { return txtsvc1terminalvoltage; }
            set
            {
                txtsvc1terminalvoltage = value;
                OnPropertyChanged("txtSvc1TerminalVoltage");
            }

        }
        public string txtSvc1CycleCount
        {
            get { return txtsvc1cyclecount; }
            set
            {
                txtsvc1cyclecount = value;
                OnPropertyChanged("txtSvc1CycleCount");
            }

        }
        public string txtSvc1DesignVoltage
        {
            get { return txtsvc1designvoltage; }
            set
            {
                txtsvc1designvoltage = value;
                OnPropertyChanged("txtSvc1DesignVoltage");
            }

        }
        public string txtSvc1Manufacturer
        {
            get { return txtsvc1manufacturer; }
            set
            {
                txtsvc1manufacturer = value;
                OnPropertyChanged("txtSvc1Manufacturer");
            }

        }
        public string txtSvc1CellVoltage1
        {
            get { return txtsvc1cellvoltage1; }
            set
            {
                txtsvc1cellvoltage1 = value;
                OnPropertyChanged("txtSvc1CellVoltage1");
            }

        }
        public string txtSvc1MfgDate
        {
            get { return txtsvc1mfgDate; }
            set
            {
                txtsvc1mfgDate = value;
                OnPropertyChanged("txtSvc1MfgDate");
            }

        }
        public string txtSvc1CellVoltage2
        {
            get { return txtsvc1cellVoltage2; }
            set
            {
                txtsvc1cellVoltage2 = value;
                OnPropertyChanged("txtSvc1CellVoltage2");
            }

        }
        public string txtSvc1SerialNumber
        {
            get { return txtsvc1serialnumber; }
            set
            {
                txtsvc1serialnumber = value;
                OnPropertyChanged("txtSvc1SerialNumber");
            }

        }
        public string txtSvc1CellVoltage3
        {
            get { return txtsvc1cellvoltage3; }
            set
            {
                txtsvc1cellvoltage3 = value;
                OnPropertyChanged("txtSvc1CellVoltage3");
            }

        }
        public string txtSvc1Temperature
        {
            get { return txtsvc1temperature; }
            set
            {
                txtsvc1temperature = value;
                OnPropertyChanged("txtSvc1Temperature");
            }

        }
        public string txtSvc1CellVoltage4
        {
            get { return txtsvc1cellvoltage4; }
            set
            {
                txtsvc1cellvoltage4 = value;
                OnPropertyChanged("txtSvc1CellVoltage4");
            }

        }
        public string txtSvc1DesignCapacity
        {
            get { return txtsvc1designcapacity; }
            set
            {
                txtsvc1designcapacity = value;
                OnPropertyChanged("txtSvc1DesignCapacity");
            }

        }
        public string txtSvc1Status
        {
            get { return txtsvc1status; }
            set
            {
                txtsvc1status = value;
                OnPropertyChanged("txtSvc1Status");
            }

        }
        public string txtSvc1FullChargeCapacity
        {
            get { return txtsvc1fullchargecapacity; }
            set
            {
                txtsvc1fullchargecapacity = value;
                OnPropertyChanged("txtSvc1FullChargeCapacity");
            }

        }
        public string txtSvc1ACPower
        {
            get { return txtsvc1acpower; }
            set
            {
                txtsvc1acpower = value;
                OnPropertyChanged("txtSvc1ACPower");
            }

        }
        public string txtSvc1RemainingCapacity
        {
            get { return txtsvc1remainingcapacity; }
            set
            {
                txtsvc1remainingcapacity = value;
                OnPropertyChanged("txtSvc1RemainingCapacity");
            }

        }
        public string txtSvc1AssemblyNumber
        {
            get { return txtsvc1assemblynumber; }
            set
            {
                txtsvc1assemblynumber = value;
                OnPropertyChanged("txtSvc1AssemblyNumber");
            }

        }
        public string txtSvc1Current
        {
            get { return txtsvc1current; }
            set
            {
                txtsvc1current = value;
                OnPropertyChanged("txtSvc1Current");
            }

        }
        /// <summary>
        /// Also embedded in the full-charge-capacity text, so setadvancedModeText sets it before
        /// building that string.
        /// </summary>
        public string txtChargeCapacityValue
        {
            get { return txtchargecapacityvalue1; }
            set
            {
                txtchargecapacityvalue1 = value;
                OnPropertyChanged("txtChargeCapacityValue");
            }

        }

        public string ClippableItemtip
        {
            get
            {
                // Loaded lazily on first read; setting null or an empty string makes the next read
                // fetch the translation again.
                if (string.IsNullOrEmpty(clippableitemtip))
                {
                    clippableitemtip = HP.SupportFramework.Localization.Translations.Instance.GetTranslationFromKey("GLB_ClickToCopy");
                }

                return clippableitemtip;
            }

            set
            {
                clippableitemtip = value;
                OnPropertyChanged("ClippableItemtip");
            }

        }

        public string BatteryChargeText  
        {
            get
            {

                // Every read queries the handler again and overwrites the stored value, so a value
                // given to the setter is only seen through the change notice, which makes bindings
                // re-read this getter and fetch a fresh status.
                batterychargetext = BatteryHandlers.GetBatteryChargeStatus();
                return batterychargetext;
                

            }
            set
            {
                batterychargetext = value;
                OnPropertyChanged("BatteryChargeText");

            }

        }
    }
    
}
