/*
 * Decides, component by component, whether the version found on the machine should be flagged
 * against the version listed for its model, and stores each verdict in a boolean *TF field of the
 * partial MainWindow class. compare() takes everything from shared fields: the component objects,
 * the version strings for each side, and modelname. Those fields must be filled before it runs.
 * The blocks run one after another and are independent, except the BIOS and EC checks, whose
 * results merge into biosTF. A part that Convert cannot parse throws and ends the run, so flags
 * for later blocks keep whatever they held before.
 */
using System;
using System.IO.Ports;
using System.Windows;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Management;
using System.Security.Cryptography;

namespace pop_out
{
    public partial class MainWindow : Window
    {
        
        /// <summary>
        /// This compares every installed component version against the version listed for the
        /// model. It sets one *TF flag per component, where true means the component is flagged.
        /// Most blocks use the same rules. If the component object is null, the flag is false. If
        /// the installed version is null, the flag is true. Otherwise the two dotted versions are
        /// compared part by part as integers. The checks run in a fixed order, and the ap block
        /// must remain last because it returns early.
        /// </summary>
        private void compare()
        {
            // The chipset object decides whether this component applies at all; its version
            // strings are parsed only inside this branch, so a null chipset never touches
            // chipset_v or chipsetLv.
            if (chipset != null)
            {
                if (chipsetLv != null)
                {
                    // The loop length comes from the listed version's part count (chipset_v, from
                    // update.xml); a part that the installed version (chipsetLv) lacks counts as 0,
                    // as the ".0" added to a short CSVer.dll version does. Each part must parse as
                    // an Int32, or Convert.ToInt32 throws and the remaining flags are left unset.
                    string[] chipset_version = chipset_v.Split('.');
                    string[] chipsetLv_version = chipsetLv.Split('.');
                    // Worked example: chipset_v "10.1.2" against chipsetLv "10.1" compares 10 with
                    // 10, then 1 with 1, then 2 with the padded 0, so chipsetTF becomes true. With
                    // chipset_v "10.1" against chipsetLv "10.1.5", the loop ends after two equal
                    // parts and sets false; the extra installed part is never read.
                    for (int i = 0; i < chipset_version.Length; i++)
                    {
                        var a = Convert.ToInt32(chipset_version[i]);
                        var b = i < chipsetLv_version.Length ? Convert.ToInt32(chipsetLv_version[i]) : 0;
                        // The first unequal part decides the result and breaks out; equal parts
                        // fall through to the next index.
                        if (a > b)
                        {
                            chipsetTF = true;
                            break;
                        }
                        else if (a < b)
                        {
                            // A higher installed part clears the flag, so a machine ahead of the
                            // listed version is not flagged by this block.
                            chipsetTF = false;
                            break;
                        }
                        else if (i == chipset_version.Length - 1 && a == b)
                        {
                            // Reaching the last listed part with no difference means the versions
                            // match. Split returns at least one element, and the last index always
                            // ends in one of these three branches, so the flag is always assigned
                            // once parsing succeeds.
                            chipsetTF = false;
                            break;
                        }
                    }

                }
                else if (chipsetLv == null)
                {
                    // A listed component with no installed version found is always flagged.
                    chipsetTF = true;
                }

            }
            else if (chipset == null) 
            {
                // With no component object there is nothing to check, so the flag is cleared even
                // if version strings are still present in chipset_v or chipsetLv.
                chipsetTF = false;
            }
            // The vga block repeats the chipset rules with vga_v and vgaLv: it flags when vga_v is
            // higher at the first differing part, or when vgaLv is null.
            if(vga != null)
            {
                if (vgaLv != null)
                {
                    string[] vga_version = vga_v.Split('.');
                    string[] vgaLv_version = vgaLv.Split('.');
                    for (int i = 0; i < vga_version.Length; i++)
                    {
                        // Parts are parsed one index at a time, so a part after the deciding one
                        // is never parsed; vga_v "5.x" against vgaLv "4.0" flags at index 0
                        // without reading "x".
                        var a = Convert.ToInt32(vga_version[i]);
                        var b = i < vgaLv_version.Length ? Convert.ToInt32(vgaLv_version[i]) : 0;
                        if (a > b)
                        {
                            vgaTF = true;
                            break;
                        }
                        else if (a < b)
                        {
                            vgaTF = false;
                            break;
                        }
                        else if (i == vga_version.Length - 1 && a == b)
                        {
                            vgaTF = false;
                            break;
                        }
                    }

                }
                else if (vgaLv == null)
                {
                    // With vgaLv null the component is flagged whatever vga_v holds, and vga_v is
                    // not read at all.
                    vgaTF = true;
                }
            }
            else if (vga == null)
            {
                vgaTF = false;
            }
            // Audio uses the same one-directional comparison; an installed audioLv of "6.0.9"
            // against audio_v "6.0.8" clears the flag at the third part.
            if(audio != null)
            {
                if (audioLv != null)
                {
                    string[] audio_version = audio_v.Split('.');
                    string[] audioLv_version = audioLv.Split('.');
                    for (int i = 0; i < audio_version.Length; i++)
                    {
                        // Leading zeros disappear in the integer parse, so parts such as "01" and
                        // "1" compare equal and "6.01" matches "6.1".
                        var a = Convert.ToInt32(audio_version[i]);
                        var b = i < audioLv_version.Length ? Convert.ToInt32(audioLv_version[i]) : 0;
                        if (a > b)
                        {
                            audioTF = true;
                            break;
                        }
                        else if (a < b)
                        {
                            audioTF = false;
                            break;
                        }
                        else if (i == audio_version.Length - 1 && a == b)
                        {
                            audioTF = false;
                            break;
                        }
                    }

                }
                else if (audioLv == null)
                {
                    // A present audio object with no installed version is flagged, as in the
                    // blocks above.
                    audioTF = true;
                }
            }
            else if(audio == null)
            {
                audioTF = false;
            }
            // LAN is checked with the same per-part rule; a one-part lan_v of "12" against lanLv
            // "11.9" flags at index 0, and the loop never looks at lanLv's second part.
            if (lan != null)
            {
                if (lanLv != null)
                {
                    string[] lan_version = lan_v.Split('.');
                    string[] lanLv_version = lanLv.Split('.');
                    for (int i = 0; i < lan_version.Length; i++)
                    {
                        var a = Convert.ToInt32(lan_version[i]);
                        // An installed version with fewer parts than lan_v is padded with zeros
                        // rather than rejected, so "3" against a listed "3.0.0" matches.
                        var b = i < lanLv_version.Length ? Convert.ToInt32(lanLv_version[i]) : 0;
                        if (a > b)
                        {
                            lanTF = true;
                            break;
                        }
                        else if (a < b)
                        {
                            lanTF = false;
                            break;
                        }
                        else if (i == lan_version.Length - 1 && a == b)
                        {
                            lanTF = false;
                            break;
                        }
                    }

                }
                else if (lanLv == null)
                {
                    lanTF = true;
                }
            }
            else if (lan == null)
            {
                lanTF = false;
            }
            // The wifi block follows the shared pattern; wifi_v is read only when both wifi and
            // wifiLv are non-null.
            if (wifi != null)
            {
                if (wifiLv != null)
                {
                    string[] wifi_version = wifi_v.Split('.');
                    string[] wifiLv_version = wifiLv.Split('.');
                    for (int i = 0; i < wifi_version.Length; i++)
                    {
                        // Convert.ToInt32 throws OverflowException for a part above
                        // Int32.MaxValue, so a part such as "3000000000" on either side stops
                        // compare() here.
                        var a = Convert.ToInt32(wifi_version[i]);
                        var b = i < wifiLv_version.Length ? Convert.ToInt32(wifiLv_version[i]) : 0;
                        if (a > b)
                        {
                            wifiTF = true;
                            break;
                        }
                        else if (a < b)
                        {
                            wifiTF = false;
                            break;
                        }
                        else if (i == wifi_version.Length - 1 && a == b)
                        {
                            wifiTF = false;
                            break;
                        }
                    }

                }
                else if (wifiLv == null)
                {
                    // A null wifiLv flags the component without any parsing.
                    wifiTF = true;
                }
            }
            else if (wifi == null)
            {
                wifiTF = false;
            }
            // usb30 and usb31 are separate flags with identical logic, and neither block reads the
            // other's fields.
            if (usb30 != null)
            {
                if (usb30Lv != null)
                {
                    string[] usb30_version = usb30_v.Split('.');
                    string[] usb30Lv_version = usb30Lv.Split('.');
                    for (int i = 0; i < usb30_version.Length; i++)
                    {
                        // Both sides must parse as plain integers; an empty part, as in "1..2",
                        // makes Convert.ToInt32 throw on the empty string.
                        var a = Convert.ToInt32(usb30_version[i]);
                        var b = i < usb30Lv_version.Length ? Convert.ToInt32(usb30Lv_version[i]) : 0;
                        if (a > b)
                        {
                            usb30TF = true;
                            break;
                        }
                        else if (a < b)
                        {
                            usb30TF = false;
                            break;
                        }
                        else if (i == usb30_version.Length - 1 && a == b)
                        {
                            usb30TF = false;
                            break;
                        }
                    }

                }
                else if (usb30Lv == null)
                {
                    usb30TF = true;
                }
            }
            else if (usb30 == null)
            {
                usb30TF = false;
            }
            // Same rule for usb31: usb31_v "1.10" against usb31Lv "1.9" flags, because the parts
            // compare as 10 against 9, not as text.
            if (usb31 != null)
            {
                if (usb31Lv != null)
                {
                    string[] usb31_version = usb31_v.Split('.');
                    string[] usb31Lv_version = usb31Lv.Split('.');
                    for (int i = 0; i < usb31_version.Length; i++)
                    {
                        var a = Convert.ToInt32(usb31_version[i]);
                        var b = i < usb31Lv_version.Length ? Convert.ToInt32(usb31Lv_version[i]) : 0;
                        if (a > b)
                        {
                            usb31TF = true;
                            break;
                        }
                        else if (a < b)
                        {
                            usb31TF = false;
                            break;
                        }
                        else if (i == usb31_version.Length - 1 && a == b)
                        {
                            usb31TF = false;
                            break;
                        }
                    }

                }
                else if (usb31Lv == null)
                {
                    usb31TF = true;
                }
            }
            else if (usb31 == null)
            {
                usb31TF = false;
            }
            // Either of two component objects, cardreaderA or cardreaderB, makes the card reader
            // applicable. Both share one listed version, cardreader_v, and one installed version,
            // cardreaderLv.
            if (cardreaderA != null || cardreaderB != null)
            {
                if (cardreaderLv != null)
                {
                    string[] cardreader_version = cardreader_v.Split('.');
                    string[] cardreaderLv_version = cardreaderLv.Split('.');
                    for (int i = 0; i < cardreader_version.Length; i++)
                    {
                        // The comparison itself is the same upgrade-only loop as the single-object
                        // blocks.
                        var a = Convert.ToInt32(cardreader_version[i]);
                        var b = i < cardreaderLv_version.Length ? Convert.ToInt32(cardreaderLv_version[i]) : 0;
                        if (a > b)
                        {
                            cardreaderTF = true;
                            break;
                        }
                        else if (a < b)
                        {
                            cardreaderTF = false;
                            break;
                        }
                        else if (i == cardreader_version.Length - 1 && a == b)
                        {
                            cardreaderTF = false;
                            break;
                        }
                    }

                }
                else if (cardreaderLv == null)
                {
                    cardreaderTF = true;
                }
            }
            else if (cardreaderA == null&& cardreaderB==null)
            {
                // The flag is cleared only when both objects are null, which is exactly the
                // negation of the opening test, so one of the two branches always runs.
                cardreaderTF = false;
            }
            // The osd block uses the standard rules with osd_v and osdLv.
            if (osd != null)
            {
                if (osdLv != null)
                {
                    string[] osd_version = osd_v.Split('.');
                    string[] osdLv_version = osdLv.Split('.');
                    for (int i = 0; i < osd_version.Length; i++)
                    {
                        var a = Convert.ToInt32(osd_version[i]);
                        var b = i < osdLv_version.Length ? Convert.ToInt32(osdLv_version[i]) : 0;
                        if (a > b)
                        {
                            osdTF = true;
                            break;
                        }
                        else if (a < b)
                        {
                            osdTF = false;
                            break;
                        }
                        else if (i == osd_version.Length - 1 && a == b)
                        {
                            osdTF = false;
                            break;
                        }
                    }

                }
                else if (osdLv == null)
                {
                    // An osd object with no installed version found is flagged.
                    osdTF = true;
                }
                
            }
            else if (osd == null)
            {
                osdTF = false;
            }
            // The hotkey version comparison is the standard one; only the case where hotkeyLv is
            // null differs from the other blocks.
            if (hotkey != null)
            {
                if (hotkeyLv != null)
                {
                    string[] hotkey_version = hotkey_v.Split('.');
                    string[] hotkeyLv_version = hotkeyLv.Split('.');
                    for (int i = 0; i < hotkey_version.Length; i++)
                    {
                        var a = Convert.ToInt32(hotkey_version[i]);
                        var b = i < hotkeyLv_version.Length ? Convert.ToInt32(hotkeyLv_version[i]) : 0;
                        if (a > b)
                        {
                            hotkeyTF = true;
                            break;
                        }
                        else if (a < b)
                        {
                            hotkeyTF = false;
                            break;
                        }
                        else if (i == hotkey_version.Length - 1 && a == b)
                        {
                            hotkeyTF = false;
                            break;
                        }
                    }

                }
                else if (hotkeyLv == null)
                {
                    // When hotkeyLv is null, only the model names in this list flag the component.
                    // For any other modelname, hotkeyTF is not assigned and keeps the value it
                    // held before compare() ran. Matching is exact and case-sensitive, so a
                    // different spelling or spacing of a name does not flag.
                    if(modelname== "P2742"|| modelname == "Q1742"|| modelname == "X11"|| modelname == "Q2546"|| modelname == "P27K"|| modelname == "Q2556"|| modelname == "Q2452"|| modelname == "Q2756"|| modelname == "Q1700"|| modelname == "Q2552"|| modelname == "P15"|| modelname == "P27G"|| modelname == "Q2550"|| modelname == "Q21"|| modelname == "P17")
                    {
                        hotkeyTF = true;
                    }
                }

            }
            else if (hotkey == null)
            {
                // A null hotkey clears the flag for every model, listed or not.
                hotkeyTF = false;
            }
            // Like the card reader, intelrs applies when either intelrsA or intelrsB exists, and
            // both share intelrs_v and intelrsLv.
            if (intelrsA != null || intelrsB != null)
            {
                if (intelrsLv != null)
                {
                    string[] intelrs_version = intelrs_v.Split('.');
                    string[] intelrsLv_version =intelrsLv.Split('.');
                    for (int i = 0; i < intelrs_version.Length; i++)
                    {
                        var a = Convert.ToInt32(intelrs_version[i]);
                        var b = i < intelrsLv_version.Length ? Convert.ToInt32(intelrsLv_version[i]) : 0;
                        if (a > b)
                        {
                           // The flag is set when intelrs_v is higher at the first differing part,
                           // e.g. "17.9" against intelrsLv "17.8".
                           intelrsTF = true;
                            break;
                        }
                        else if (a < b)
                        {
                            intelrsTF = false;
                            break;
                        }
                        else if (i == intelrs_version.Length - 1 && a == b)
                        {
                            intelrsTF = false;
                            break;
                        }
                    }

                }
                else if (intelrsLv == null)
                {
                    intelrsTF = true;
                }
            }
            else if (intelrsA == null&& intelrsB == null)
            {
                // Cleared only when neither intelrs object is present.
                intelrsTF = false;
            }
            // The bt block compares bt_v against btLv with the shared rules.
            if (bt != null)
            {
                if (btLv != null)
                {
                    string[] bt_version = bt_v.Split('.');
                    string[] btLv_version = btLv.Split('.');
                    for (int i = 0; i < bt_version.Length; i++)
                    {
                        var a = Convert.ToInt32(bt_version[i]);
                        // An installed btLv with more parts than bt_v has its extra parts ignored,
                        // since the loop length comes from bt_v.
                        var b = i < btLv_version.Length ? Convert.ToInt32(btLv_version[i]) : 0;
                        if (a > b)
                        {
                            btTF = true;
                            break;
                        }
                        else if (a < b)
                        {
                            btTF = false;
                            break;
                        }
                        else if (i == bt_version.Length - 1 && a == b)
                        {
                            btTF = false;
                            break;
                        }
                    }

                }
                else if (btLv == null)
                {
                    btTF = true;
                }
            }
            else if (bt == null)
            {
                btTF = false;
            }
            // The intelme, intelmbi, inteltxei and intelSio blocks each keep their own flag and
            // use the same upgrade-only loop.
            if (intelme != null)
            {
                if (intelmeLv != null)
                {
                    string[] intelme_version = intelme_v.Split('.');
                    string[] intelmeLv_version = intelmeLv.Split('.');
                    for (int i = 0; i < intelme_version.Length; i++)
                    {
                        var a = Convert.ToInt32(intelme_version[i]);
                        // Example: intelme_v "11.8.50" against intelmeLv "11.8.77" stops at the
                        // third part with 50 < 77 and clears intelmeTF.
                        var b = i < intelmeLv_version.Length ? Convert.ToInt32(intelmeLv_version[i]) : 0;
                        if (a > b)
                        {
                            intelmeTF = true;
                            break;
                        }
                        else if (a < b)
                        {
                            intelmeTF = false;
                            break;
                        }
                        else if (i == intelme_version.Length - 1 && a == b)
                        {
                            intelmeTF = false;
                            break;
                        }
                    }

                }
                else if (intelmeLv == null)
                {
                    intelmeTF = true;
                }
            }
            else if (intelme == null)
            {
                intelmeTF = false;
            }
            // The intelmbi block follows the same rules with intelmbi_v and intelmbiLv.
            if (intelmbi != null)
            {
                if (intelmbiLv != null)
                {
                    string[] intelmbi_version = intelmbi_v.Split('.');
                    string[] intelmbiLv_version = intelmbiLv.Split('.');
                    for (int i = 0; i < intelmbi_version.Length; i++)
                    {
                        var a = Convert.ToInt32(intelmbi_version[i]);
                        var b = i < intelmbiLv_version.Length ? Convert.ToInt32(intelmbiLv_version[i]) : 0;
                        if (a > b)
                        {
                            intelmbiTF = true;
                            break;
                        }
                        else if (a < b)
                        {
                            intelmbiTF = false;
                            break;
                        }
                        else if (i == intelmbi_version.Length - 1 && a == b)
                        {
                            intelmbiTF = false;
                            break;
                        }
                    }

                }
                else if (intelmbiLv == null)
                {
                    intelmbiTF = true;
                }
            }
            else if (intelmbi == null)
            {
                intelmbiTF = false;
            }
            // The inteltxei block follows the same rules with inteltxei_v and inteltxeiLv.
            if (inteltxei != null)
            {
                if (inteltxeiLv != null)
                {
                    string[] inteltxei_version = inteltxei_v.Split('.');
                    string[] inteltxeiLv_version = inteltxeiLv.Split('.');
                    for (int i = 0; i < inteltxei_version.Length; i++)
                    {
                        var a = Convert.ToInt32(inteltxei_version[i]);
                        var b = i < inteltxeiLv_version.Length ? Convert.ToInt32(inteltxeiLv_version[i]) : 0;
                        if (a > b)
                        {
                            inteltxeiTF = true;
                            break;
                        }
                        else if (a < b)
                        {
                            inteltxeiTF = false;
                            break;
                        }
                        else if (i == inteltxei_version.Length - 1 && a == b)
                        {
                            inteltxeiTF = false;
                            break;
                        }
                    }

                }
                else if (inteltxeiLv == null)
                {
                    inteltxeiTF = true;
                }
            }
            else if (inteltxei == null)
            {
                inteltxeiTF = false;
            }
            // The intelSio block follows the same rules with intelSio_v and intelSioLv.
            if (intelSio != null)
            {
                if (intelSioLv != null)
                {
                    string[] intelSio_version = intelSio_v.Split('.');
                    string[] intelSioLv_version = intelSioLv.Split('.');
                    for (int i = 0; i < intelSio_version.Length; i++)
                    {
                        var a = Convert.ToInt32(intelSio_version[i]);
                        var b = i < intelSioLv_version.Length ? Convert.ToInt32(intelSioLv_version[i]) : 0;
                        if (a > b)
                        {
                            intelSioTF = true;
                            break;
                        }
                        else if (a < b)
                        {
                            intelSioTF = false;
                            break;
                        }
                        else if (i == intelSio_version.Length - 1 && a == b)
                        {
                            intelSioTF = false;
                            break;
                        }
                    }

                }
                else if (intelSioLv == null)
                {
                    intelSioTF = true;
                }
            }
            else if (intelSio == null)
            {
                intelSioTF = false;
            }
            // The touchpad applies when either touchpadA or touchpadB exists, with one shared
            // listed and one shared installed version.
            if (touchpadA != null || touchpadB!=null)
            {
                if (touchpadLv != null)
                {
                    string[] touchpad_version = touchpad_v.Split('.');
                    string[] touchpadLv_version = touchpadLv.Split('.');
                    for (int i = 0; i < touchpad_version.Length; i++)
                    {
                        var a = Convert.ToInt32(touchpad_version[i]);
                        var b = i < touchpadLv_version.Length ? Convert.ToInt32(touchpadLv_version[i]) : 0;
                        if (a > b)
                        {
                            touchpadTF = true;
                            break;
                        }
                        else if (a < b)
                        {
                            touchpadTF = false;
                            break;
                        }
                        else if (i == touchpad_version.Length - 1 && a == b)
                        {
                            touchpadTF = false;
                            break;
                        }
                    }

                }
                else if (touchpadLv == null)
                {
                    touchpadTF = true;
                }
            }
            else if (touchpadA == null && touchpadB == null)
            {
                // Cleared only when both touchpad objects are null.
                touchpadTF = false;
            }
            // nvga and dlan each use the standard upgrade-only comparison against their own *_v
            // and *Lv fields.
            if (nvga != null)
            {
                if (nvgaLv != null)
                {
                    string[] nvga_version = nvga_v.Split('.');
                    string[] nvgaLv_version = nvgaLv.Split('.');
                    for (int i = 0; i < nvga_version.Length; i++)
                    {
                        var a = Convert.ToInt32(nvga_version[i]);
                        var b = i < nvgaLv_version.Length ? Convert.ToInt32(nvgaLv_version[i]) : 0;
                        if (a > b)
                        {
                            nvgaTF = true;
                            break;
                        }
                        else if (a < b)
                        {
                            nvgaTF = false;
                            break;
                        }
                        else if (i == nvga_version.Length - 1 && a == b)
                        {
                            nvgaTF = false;
                            break;
                        }
                    }

                }
                else if (nvgaLv == null)
                {
                    nvgaTF = true;
                }
            }
            else if (nvga == null)
            {
                nvgaTF = false;
            }
            // The dlan block follows the same rules with dlan_v and dlanLv.
            if (dlan != null)
            {
                if (dlanLv != null)
                {
                    string[] dlan_version = dlan_v.Split('.');
                    string[] dlanLv_version = dlanLv.Split('.');
                    for (int i = 0; i < dlan_version.Length; i++)
                    {
                        var a = Convert.ToInt32(dlan_version[i]);
                        var b = i < dlanLv_version.Length ? Convert.ToInt32(dlanLv_version[i]) : 0;
                        if (a > b)
                        {
                            dlanTF = true;
                            break;
                        }
                        else if (a < b)
                        {
                            dlanTF = false;
                            break;
                        }
                        else if (i == dlan_version.Length - 1 && a == b)
                        {
                            dlanTF = false;
                            break;
                        }
                    }

                }
                else if (dlanLv == null)
                {
                    dlanTF = true;
                }
            }
            else if (dlan == null)
            {
                dlanTF = false;
            }
            // The sda block adds a name check in front of the usual version comparison.
            if (sda != null)
            {
                // An sdaLn equal to this exact string flags sda before any version is read, even
                // when sdaLv matches sda_v. Any other sdaLn, including null, falls through to the
                // normal version check.
                if (sdaLn == "Smart Driver Agent")
                {
                    sdaTF = true;
                }
                else if (sdaLv != null)
                {
                    string[] sda_version = sda_v.Split('.');
                    string[] sdaLv_version = sdaLv.Split('.');
                    for (int i = 0; i < sda_version.Length; i++)
                    {
                        var a = Convert.ToInt32(sda_version[i]);
                        var b = i < sdaLv_version.Length ? Convert.ToInt32(sdaLv_version[i]) : 0;
                        if (a > b)
                        {
                            sdaTF = true;
                            break;
                        }
                        else if (a < b)
                        {
                            sdaTF = false;
                            break;
                        }
                        else if (i == sda_version.Length - 1 && a == b)
                        {
                            sdaTF = false;
                            break;
                        }
                    }

                }
                else if (sdaLv == null)
                {
                    // Reached only when sdaLn did not match and no installed version was found.
                    sdaTF = true;
                }
            }
            else if (sda == null)
            {
                sdaTF = false;
            }
            // The smar_switch block uses the standard rules with smar_switch_v and smar_switchLv.
            if (smar_switch != null)
            {
                if (smar_switchLv != null)
                {
                    string[] smar_switch_version = smar_switch_v.Split('.');
                    string[] smar_switchLv_version = smar_switchLv.Split('.');
                    for (int i = 0; i < smar_switch_version.Length; i++)
                    {
                        var a = Convert.ToInt32(smar_switch_version[i]);
                        var b = i < smar_switchLv_version.Length ? Convert.ToInt32(smar_switchLv_version[i]) : 0;
                        if (a > b)
                        {
                            smar_switchTF = true;
                            break;
                        }
                        else if (a < b)
                        {
                            smar_switchTF = false;
                            break;
                        }
                        else if (i == smar_switch_version.Length - 1 && a == b)
                        {
                            smar_switchTF = false;
                            break;
                        }
                    }

                }
                else if (smar_switchLv == null)
                {
                    smar_switchTF = true;
                }
            }
            else if (smar_switch == null)
            {
                smar_switchTF = false;
            }
            // The usb_backup block differs from the blocks above in what happens when the
            // installed side is higher.
            if (usb_backup != null)
            {
                if (usb_backupLv != null)
                {
                    string[] usb_backup_version = usb_backup_v.Split('.');
                    string[] usb_backupLv_version = usb_backupLv.Split('.');
                    for (int i = 0; i < usb_backup_version.Length; i++)
                    {
                        var a = Convert.ToInt32(usb_backup_version[i]);
                        var b = i < usb_backupLv_version.Length ? Convert.ToInt32(usb_backupLv_version[i]) : 0;
                        if (a > b)
                        {
                            usb_backupTF = true;
                            break;
                        }
                        else if (a < b)
                        {
                            // Here a higher usb_backupLv part also sets the flag, so any
                            // difference, higher or lower, flags usb_backup; only an exact
                            // part-by-part match clears it. Example: usb_backup_v "2.0" against
                            // usb_backupLv "2.1" sets true at index 1.
                            usb_backupTF = true;
                            break;
                        }
                        else if (i == usb_backup_version.Length - 1 && a == b)
                        {
                            usb_backupTF = false;
                            break;
                        }
                    }

                }
                else if (usb_backupLv == null)
                {
                    usb_backupTF = true;
                }
            }
            else if (usb_backup == null)
            {
                usb_backupTF = false;
            }
            // The macro block uses the same any-difference rule as usb_backup.
            if (macro != null)
            {
                if (macroLv != null)
                {
                    string[] macro_version = macro_v.Split('.');
                    string[] macroLv_version = macroLv.Split('.');
                    for (int i = 0; i < macro_version.Length; i++)
                    {
                        var a = Convert.ToInt32(macro_version[i]);
                        var b = i < macroLv_version.Length ? Convert.ToInt32(macroLv_version[i]) : 0;
                        if (a > b)
                        {
                            macroTF = true;
                            break;
                        }
                        else if (a < b)
                        {
                            // A higher installed macroLv part still sets macroTF, so only equality
                            // through the last macro_v part clears it.
                            macroTF = true;
                            break;
                        }
                        else if (i == macro_version.Length - 1 && a == b)
                        {
                            macroTF = false;
                            break;
                        }
                    }

                }
                else if (macroLv == null)
                {
                    macroTF = true;
                }
            }
            else if (macro == null)
            {
                macroTF = false;
            }
            // The xsplit block also flags on a difference in either direction.
            if (xsplit != null)
            {
                if (xsplitLv != null)
                {
                    string[] xsplit_version = xsplit_v.Split('.');
                    string[] xsplitLv_version = xsplitLv.Split('.');
                    for (int i = 0; i < xsplit_version.Length; i++)
                    {
                        var a = Convert.ToInt32(xsplit_version[i]);
                        var b = i < xsplitLv_version.Length ? Convert.ToInt32(xsplitLv_version[i]) : 0;
                        if (a > b)
                        {
                            xsplitTF = true;
                            break;
                        }
                        else if (a < b)
                        {
                            // Example: xsplit_v "4.0" against xsplitLv "4.1" sets xsplitTF true,
                            // where a standard block would clear it.
                            xsplitTF = true;
                            break;
                        }
                        else if (i == xsplit_version.Length - 1 && a == b)
                        {
                            xsplitTF = false;
                            break;
                        }
                    }

                }
                else if (xsplitLv == null)
                {
                    xsplitTF = true;
                }
            }
            else if (xsplit == null)
            {
                xsplitTF = false;
            }
            // The BIOS check needs both biosLv and biosA. When either is null, biosTF and ecTF are
            // not touched at all, because there is no else branch to clear them.
            if (biosLv != null && biosA != null)
            {
                // Each '/'-separated part of biosLn and biosA is concatenated into one digit
                // string and compared as an Int32. For example, "01/15/2020" becomes "01152020",
                // which is 1152020. The loop indexes biosA_date using biosLn_date's length, so
                // biosA needs at least as many parts as biosLn. Every part must be numeric, or
                // Convert.ToInt32 throws a FormatException.
                string[] biosLn_date = biosLn.Split('/');
                string[] biosA_date = biosA.Split('/');
                // Starting from null works because += on a null string concatenates as if it were
                // empty.
                string biosLn_digits = null;
                string biosA_digits = null;
                for (int a = 0; a < biosLn_date.Length; a++)
                {
                    biosLn_digits += biosLn_date[a];
                    biosA_digits += biosA_date[a];
                }
                // Any difference in the combined date number flags the BIOS, whichever side is
                // later; only equal dates go on to the revision suffix.
                if (Convert.ToInt32(biosLn_digits) > Convert.ToInt32(biosA_digits))
                {
                    biosTF = true;
                }
                else if (Convert.ToInt32(biosLn_digits) < Convert.ToInt32(biosA_digits))
                {
                    biosTF = true;
                }
                else if (Convert.ToInt32(biosLn_digits) == Convert.ToInt32(biosA_digits))
                {

                    // The suffix is everything after the last '.'; with no '.', LastIndexOf gives
                    // -1 and the whole string is taken. Example: "X.1.2A" gives "2A".
                    string biosLv_suffix = biosLv.Substring(biosLv.LastIndexOf(".") + 1, biosLv.Length - biosLv.LastIndexOf(".") - 1);
                    string bios_v_suffix = bios_v.Substring(bios_v.LastIndexOf(".") + 1, bios_v.Length - bios_v.LastIndexOf(".") - 1);
                    // Everything from the last "T" onward is dropped, so a suffix "15T2" is
                    // compared as "15".
                    if (biosLv_suffix.Contains("T"))
                    {
                        biosLv_suffix = biosLv_suffix.Substring(0, biosLv_suffix.LastIndexOf("T"));
                    }
                    if (bios_v_suffix.Contains("T"))
                    {
                        bios_v_suffix = bios_v_suffix.Substring(0, bios_v_suffix.LastIndexOf("T"));
                    }
                    // If either suffix ends in "R", the BIOS is not flagged, whatever the other
                    // side holds.
                    if (biosLv_suffix.Substring(biosLv_suffix.Length - 1, 1) == "R" || bios_v_suffix.Substring(bios_v_suffix.Length - 1, 1) == "R")
                    {
                        biosTF = false;
                        // When biosLv equals biostemp, bios_v is overwritten with it, so later
                        // readers of bios_v see that value. This is the only field besides the *TF
                        // flags that compare() writes.
                        if (biosLv == biostemp)
                        {
                            bios_v = biostemp;

                        }
                    }
                    // A one-character suffix has no second character: it is padded, and compared as hex.
                    else if (biosLv_suffix.PadRight(2).Substring(1, 1) == "A" || biosLv_suffix.PadRight(2).Substring(1, 1) == "B" || biosLv_suffix.PadRight(2).Substring(1, 1) == "C" || biosLv_suffix.PadRight(2).Substring(1, 1) == "D" || bios_v_suffix.PadRight(2).Substring(1, 1) == "A" || bios_v_suffix.PadRight(2).Substring(1, 1) == "B" || bios_v_suffix.PadRight(2).Substring(1, 1) == "C" || bios_v_suffix.PadRight(2).Substring(1, 1) == "D")
                    {
                        // With a letter A to D in the second position of either suffix, the
                        // suffixes are compared as plain strings and any difference flags; "1A"
                        // against "1B" sets true without any ordering.
                        if (biosLv_suffix == bios_v_suffix)
                        {
                            biosTF = false;
                        }
                        else if (biosLv_suffix != bios_v_suffix)
                        {
                            biosTF = true;
                        }
                    }

                    else if (Convert.ToInt32(biosLv_suffix, 16) == (Convert.ToInt32(bios_v_suffix, 16)))
                    {
                        // Otherwise both suffixes parse as hexadecimal: "15" is 21 and "1F" is 31,
                        // so a biosLv suffix of "15" against a bios_v suffix of "1F" takes the
                        // next branch and sets true. A biosLv suffix above bios_v's matches no
                        // branch, so biosTF keeps its earlier value.
                        biosTF = false;
                    }
                    else if (Convert.ToInt32(biosLv_suffix, 16) < Convert.ToInt32(bios_v_suffix, 16))
                    {
                        biosTF = true;
                    }

                }

                // The EC check sits inside the BIOS block, so it runs only when biosLv and biosA
                // are set, and then only when ecLn is non-null; otherwise ecTF keeps its previous
                // value.
                if (ecLn != null)
                {
                    // Every branch below skips the first character of ecLn and ec and reads the
                    // rest as hexadecimal. When both contain "T", the part before the first "T"
                    // and the part after it are compared separately: "V12T3" splits into 0x12 and
                    // 0x3.
                    if (ecLn.Contains("T") && ec.Contains("T"))
                    {
                        var ecLn_T = ecLn.IndexOf("T");
                        var ec_T = ec.IndexOf("T");
                        // Equal leading parts leave the decision to the parts after "T"; a
                        // difference in either part flags, regardless of which side is higher.
                        if (Convert.ToInt32(ecLn.Substring(1, ecLn_T - 1), 16) == Convert.ToInt32(ec.Substring(1, ec_T - 1), 16))
                        {
                            if (Convert.ToInt32(ecLn.Substring(ecLn_T + 1, ecLn.Length - (ecLn_T + 1)), 16) == Convert.ToInt32(ec.Substring(ec_T + 1, ec.Length - (ec_T + 1)), 16))
                            {
                                ecTF = false;
                                
                            }
                            else
                            {
                                ecTF = true;
                                
                            }
                        }
                        else
                        {
                            ecTF = true;
                            
                        }
                    }
                    else if (ec.Contains("T"))
                    {
                        // A "T" on one side only counts as a mismatch, and neither number is
                        // parsed.
                        ecTF = true;
                        
                    }
                    else if (ecLn.Contains("T"))
                    {
                        ecTF = true;
                        
                    }
                    else if (Convert.ToInt32(ec.Substring(1, (ec.Length - 1)), 16) == Convert.ToInt32(ecLn.Substring(1, ecLn.Length - 1), 16))
                    {
                        // Without any "T", the whole tail after the first character is one hex
                        // number; "V1A" and "V1a" both give 26 and compare equal, because
                        // hexadecimal parsing ignores letter case.
                        ecTF = false;
                        
                    }
                    else if (Convert.ToInt32(ec.Substring(1, (ec.Length - 1)), 16) < Convert.ToInt32(ecLn.Substring(1, ecLn.Length - 1), 16))
                    {
                        // A lower or a higher ec value both flag; only equality clears ecTF.
                        ecTF = true;
                        
                    }
                    else if (Convert.ToInt32(ec.Substring(1, (ec.Length - 1)), 16) > Convert.ToInt32(ecLn.Substring(1, ecLn.Length - 1), 16))
                    {
                        ecTF = true;
                        
                    }

                }
                // biosLv is always non-null inside this block, so the merge depends on ecLn alone.
                // Because every EC branch above assigns ecTF when ecLn is non-null, the merge
                // always uses a freshly computed EC result.
                if (biosLv != null && ecLn != null)
                {
                    // The BIOS stays unflagged only when neither the BIOS nor the EC check
                    // flagged. ecTF itself is left as computed, so it still reports the EC result
                    // on its own.
                    if (!(biosTF) && !(ecTF))
                    {
                        biosTF = false;
                        
                    }
                    else
                    {
                        biosTF = true;
                        
                    }
                }

            }
            // As with usb_backup, macro and xsplit, a part difference in either direction sets
            // apTF; only an exact match through the last ap_v part clears it.
            if (ap != null)
            {
                if (apLv != null)
                {
                    string[] ap_version = ap_v.Split('.');
                    string[] apLv_version = apLv.Split('.');
                    for (int i = 0; i < ap_version.Length; i++)
                    {
                        var a = Convert.ToInt32(ap_version[i]);
                        var b = i < apLv_version.Length ? Convert.ToInt32(apLv_version[i]) : 0;
                        if (a > b)
                        {
                            apTF = true;
                            return;
                        }
                        else if (a < b)
                        {
                            // Example: ap_v "1.2" against apLv "1.3" sets apTF true at the second
                            // part and leaves the method at once.
                            apTF = true;
                            return;
                        }
                        else if (i == ap_version.Length - 1 && a == b)
                        {
                            apTF = false;
                            return;
                        }
                    }

                }
                else if (apLv == null)
                {
                    apTF = true;
                    // A present ap object with no installed version flags the component and also
                    // returns.
                    return;
                }
            }
            else if (ap == null)
            {
                // When ap is null, execution reaches the end of the method normally. This is the
                // only path through this block that does not return from inside it, apart from an
                // exception.
                apTF = false;
            }
        }

    }
}
