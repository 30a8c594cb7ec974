/*
 * Moves item listing settings between the string-keyed dictionary dict and the form's controls, in
 * both directions, and handles three button clicks. SetValues reads keys from dict into combo
 * boxes, check boxes, radio buttons, text boxes and numeric fields. When a key is missing or does
 * not parse, it falls back to the first list entry or a default. GetValues does the reverse: it
 * writes, overwrites or removes keys so that dict matches the controls, and it renumbers the
 * custom shipping slots from 1. Both methods share startDate, isBeta, weights and sizes with the
 * rest of the class, and GetNumber turns a missing or unparsable value into 0.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace ヤフオク_取引管理アプリ
{
    public partial class ReSubmitForm : Form
    {
        /// <summary>
        /// Fills the controls from dict, with SetBeta run first when isBeta is set. The lists built
        /// here (exComboBox1, exComboBox7, exComboBox8 and exComboBox11) are the ones GetValues
        /// later reads back by position.
        /// </summary>
        private void SetValues()
        {
            if (isBeta)
                this.SetBeta();
            int duration = 0;
            // startDate keeps its earlier value unless submitUnixtime is present and non-empty.
            if (this.dict.ContainsKey("submitUnixtime") && !string.IsNullOrEmpty(this.dict["submitUnixtime"]))
                this.startDate = ReSubmitForm.GetDateTime(this.dict["submitUnixtime"]);
            // The label shows month, day and the abbreviated weekday name of startDate, formatted
            // with the current culture.
            this.labelSDate.Text = string.Format("{0:MM月dd日(ddd)}", this.startDate);
            this.exComboBox1.Items.Clear();
            // Adds one end-day entry per day, from 12 hours after startDate up to and including
            // endDate. For example, a start at 09:00 on day 1 with endDate at 21:00 on day 4 gives
            // entries at 21:00 on days 1 to 4.
            for (DateTime date = this.startDate.AddHours(12.0); date <= this.endDate; date = date.AddDays(1.0))
            {
                this.exComboBox1.Items.Add(new ReSubmitForm.EndDayItem(date));
            }
            // Duration is read without a ContainsKey check, so dict must hold it. A non-numeric
            // value leaves duration at 0.
            int.TryParse(this.dict["Duration"], out duration);
            // A DateTime is passed to IndexOf, so finding a match depends on how EndDayItem
            // compares itself with a DateTime. When nothing matches, IndexOf gives -1 and the
            // first day is selected.
            int dayIndex = this.exComboBox1.Items.IndexOf(this.startDate.AddDays((double)duration));
            this.exComboBox1.SelectedIndex = dayIndex == -1 ? 0 : dayIndex;
            // Selects the hour of itemData.Date in exComboBox2, again falling back to the first
            // entry when IndexOf finds nothing.
            int hourIndex = this.exComboBox2.Items.IndexOf(this.itemData.Date.Hour);
            this.exComboBox2.SelectedIndex = hourIndex == -1 ? 0 : hourIndex;
            this.textBox1.Text = !this.dict.ContainsKey("Title") ? string.Empty : this.dict["Title"];
            // Each radio group is set only when its key exists; otherwise its buttons keep their
            // current state. A button is checked only when its Tag is a string equal to the stored
            // value, since object.Equals defers to string equality.
            if (this.dict.ContainsKey("submit_description"))
            {
                string value = this.dict["submit_description"];
                this.radioButton4.Checked = object.Equals(value, this.radioButton4.Tag);
                this.radioButton5.Checked = object.Equals(value, this.radioButton5.Tag);
            }
            this.textBox2.Text = !this.dict.ContainsKey("Description") ? string.Empty : this.dict["Description"];
            // When radioButton4 matches submit_description, markup becomes line breaks for
            // editing. Each DIV or div element is replaced by its inner text plus CRLF, then each
            // BR or br tag, with an optional space and slash, becomes CRLF. For example,
            // "<div>a</div>b<br />" becomes "a\r\nb\r\n". Mixed-case tags such as "<Div>" are left
            // unchanged.
            if (this.radioButton4.Checked)
            {
                // Without the Singleline option, the lazy match cannot cross a newline, so a DIV
                // whose content spans lines is not replaced.
                this.textBox2.Text = Regex.Replace(this.textBox2.Text, "<(DIV|div)>(?<value>.*?)</(DIV|div)>", "${value}\r\n");
                this.textBox2.Text = Regex.Replace(this.textBox2.Text, "<(BR|br)(\\s)?(/)?>", "\r\n");
            }
            // GetNumber gives 0 for a missing or unparsable key. Assigning a value outside a
            // NumericUpDown's Minimum and Maximum throws, so the stored amounts must fit each
            // control's range.
            this.numericUpDown1.Value = (Decimal)this.GetNumber("StartPrice");
            this.numericUpDown2.Value = (Decimal)this.GetNumber("BidOrBuyPrice");
            this.numericUpDown3.Value = (Decimal)this.GetNumber("Quantity");
            this.numericUpDown4.Value = (Decimal)this.GetNumber("ReservePrice");
            if (this.dict.ContainsKey("salesmode"))
            {
                string value = this.dict["salesmode"];
                this.radioButton1.Checked = object.Equals(value, this.radioButton1.Tag);
                this.radioButton2.Checked = object.Equals(value, this.radioButton2.Tag);
                this.radioButton3.Checked = object.Equals(value, this.radioButton3.Tag);
            }
            // numResubmit is used directly as the list index, and a negative value selects the
            // first entry.
            int resubmitCount = this.GetNumber("numResubmit");
            this.exComboBox3.SelectedIndex = resubmitCount < 0 ? 0 : resubmitCount;
            // markdown_ratio is stored as a percentage in steps of 5: 5 maps to index 0, 10 to
            // index 1 and 30 to index 5. A missing value or 0 gives -1 and is clamped to 0.
            // GetValues writes (index + 1) * 5, so a missing ratio comes back as 5.
            int ratioIndex = this.GetNumber("markdown_ratio") / 5 - 1;
            this.exComboBox4.SelectedIndex = ratioIndex < 0 ? 0 : ratioIndex;
            // Each check box is checked only when its key exists and the stored value equals its
            // Tag string. Any other value, including an empty one, leaves it unchecked.
            this.checkBox1.Checked = this.dict.ContainsKey("markdown") && object.Equals(this.dict["markdown"], this.checkBox1.Tag);
            if (this.dict.ContainsKey("istatus"))
            {
                string value = this.dict["istatus"];
                this.radioButton13.Checked = object.Equals(value, this.radioButton13.Tag);
                this.radioButton14.Checked = object.Equals(value, this.radioButton14.Tag);
                this.radioButton15.Checked = object.Equals(value, this.radioButton15.Tag);
            }
            this.textBox3.Text = !this.dict.ContainsKey("istatus_comment") ? string.Empty : this.dict["istatus_comment"];
            if (this.dict.ContainsKey("charityOption"))
            {
                string value = this.dict["charityOption"];
                // An empty charityOption checks radioButton6, which is also how GetValues writes
                // that choice back.
                this.radioButton6.Checked = string.IsNullOrEmpty(value);
                this.radioButton7.Checked = object.Equals(value, this.radioButton7.Tag);
                this.radioButton8.Checked = object.Equals(value, this.radioButton8.Tag);
            }
            this.checkBox6.Checked = this.dict.ContainsKey("minBidRating") && object.Equals(this.dict["minBidRating"], this.checkBox6.Tag);
            this.checkBox7.Checked = this.dict.ContainsKey("badRatingRatio") && object.Equals(this.dict["badRatingRatio"], this.checkBox7.Tag);
            this.checkBox8.Checked = this.dict.ContainsKey("bidCreditLimit") && object.Equals(this.dict["bidCreditLimit"], this.checkBox8.Tag);
            this.checkBox9.Checked = this.dict.ContainsKey("AutoExtension") && object.Equals(this.dict["AutoExtension"], this.checkBox9.Tag);
            this.checkBox10.Checked = this.dict.ContainsKey("CloseEarly") && object.Equals(this.dict["CloseEarly"], this.checkBox10.Tag);
            this.numericUpDown5.Value = (Decimal)this.GetNumber("featuredAmount");
            this.checkBox2.Checked = this.dict.ContainsKey("boldSelected") && object.Equals(this.dict["boldSelected"], this.checkBox2.Tag);
            this.checkBox3.Checked = this.dict.ContainsKey("highlightlistingSelected") && object.Equals(this.dict["highlightlistingSelected"], this.checkBox3.Tag);
            this.checkBox4.Checked = this.dict.ContainsKey("wrappingSelected") && object.Equals(this.dict["wrappingSelected"], this.checkBox4.Tag);
            this.checkBox5.Checked = this.dict.ContainsKey("affiliate") && object.Equals(this.dict["affiliate"], this.checkBox5.Tag);
            // giftSelected is 1-based in dict. "3" selects index 2, while "1", "0" or a missing
            // key selects index 0. GetValues writes index 0 as an empty string and any other index
            // i as i + 1.
            int giftIndex = this.GetNumber("giftSelected") - 1;
            this.exComboBox5.SelectedIndex = giftIndex < 0 ? 0 : giftIndex;
            this.checkBox19.Checked = this.dict.ContainsKey("salesContract") && object.Equals(this.dict["salesContract"], this.checkBox19.Tag);
            // loc_cd is the combo index itself, and GetValues writes the index back unchanged.
            int prefIndex = this.GetNumber("loc_cd");
            this.exComboBox6.SelectedIndex = prefIndex < 0 ? 0 : prefIndex;
            this.textBox4.Text = !this.dict.ContainsKey("city") ? string.Empty : this.dict["city"];
            if (this.dict.ContainsKey("shipping"))
            {
                string value = this.dict["shipping"];
                this.radioButton9.Checked = object.Equals(value, this.radioButton9.Tag);
                this.radioButton10.Checked = object.Equals(value, this.radioButton10.Tag);
            }
            if (!this.isBeta)
            {
                // Outside beta, itemsize is used as a list index, while itemweight is a value that
                // is looked up by position in weights.
                int sizeIndex = this.GetNumber("itemsize");
                this.exComboBox9.SelectedIndex = sizeIndex < 0 ? 0 : sizeIndex;
                // A weight that is not in weights gives -1 and falls back to the first entry.
                int weightIndex = Array.IndexOf<int>(this.weights, this.GetNumber("itemweight"));
                this.exComboBox10.SelectedIndex = weightIndex < 0 ? 0 : weightIndex;
            }
            this.checkBox16.Checked = this.dict.ContainsKey("ypkOK") && object.Equals(this.dict["ypkOK"], this.checkBox16.Tag);
            this.checkBox17.Checked = this.dict.ContainsKey("intlOK") && object.Equals(this.dict["intlOK"], this.checkBox17.Tag);
            if (this.dict.ContainsKey("shippinginput"))
            {
                string value = this.dict["shippinginput"];
                this.radioButton18.Checked = object.Equals(value, this.radioButton18.Tag);
                this.radioButton19.Checked = object.Equals(value, this.radioButton19.Tag);
                this.radioButton20.Checked = object.Equals(value, this.radioButton20.Tag);
            }
            // Rebuilds the shipping list in a fixed order: first the preset options whose flag
            // keys are non-empty, then the hbmini entry, then the custom slots 1 to 10. GetValues
            // walks this list to decide which flags and slots to write.
            this.exComboBox11.Items.Clear();
            // For each preset option only the presence of a non-empty flag matters; the flag's
            // text is not examined.
            if (this.dict.ContainsKey("nekoposu") && !string.IsNullOrEmpty(this.dict["nekoposu"]))
                this.exComboBox11.Items.Add(new ReSubmitForm.ShipItem("ヤフネコ!パック (ネコポス)", 205));
            if (this.dict.ContainsKey("compact") && !string.IsNullOrEmpty(this.dict["compact"]))
                this.exComboBox11.Items.Add(new ReSubmitForm.ShipItem("ヤフネコ!パック (宅急便ｺﾝﾊﾟｸﾄ)", -1));
            if (this.dict.ContainsKey("taqbin") && !string.IsNullOrEmpty(this.dict["taqbin"]))
                this.exComboBox11.Items.Add(new ReSubmitForm.ShipItem("ヤフネコ!パック (宅急便)", -1));
            if (this.dict.ContainsKey("yupacket") && !string.IsNullOrEmpty(this.dict["yupacket"]))
                this.exComboBox11.Items.Add(new ReSubmitForm.ShipItem("ゆうパケット (お手軽版)", 205));
            if (this.dict.ContainsKey("yupack") && !string.IsNullOrEmpty(this.dict["yupack"]))
                this.exComboBox11.Items.Add(new ReSubmitForm.ShipItem("ゆうパック (お手軽版)", -1));
            if (this.isBeta)
            {
                // In beta, delivery_size and delivery_weight override itemsize and itemweight when
                // present. Size is looked up by value in sizes. Weight is used directly as an
                // index, and out-of-range results become 0.
                int size = this.GetNumber("itemsize");
                int weightIndex = this.GetNumber("itemweight");
                if (this.dict.ContainsKey("delivery_size"))
                    size = this.GetNumber("delivery_size");
                if (this.dict.ContainsKey("delivery_weight"))
                    weightIndex = this.GetNumber("delivery_weight");
                int sizeIndex = Array.IndexOf<int>(this.sizes, size);
                this.exComboBox9.SelectedIndex = sizeIndex < 0 || sizeIndex >= this.exComboBox9.Items.Count ? 0 : sizeIndex;
                this.exComboBox10.SelectedIndex = weightIndex < 0 || weightIndex >= this.exComboBox10.Items.Count ? 0 : weightIndex;
            }
            // The hbmini entry is added only when its flag is non-empty. Its exComboBox13 index
            // comes from hbminipref, and a missing or non-numeric value selects 0 because TryParse
            // writes 0 on failure.
            if (this.dict.ContainsKey("hbmini") && !string.IsNullOrEmpty(this.dict["hbmini"]))
            {
                int miniPrefIndex = 0;
                if (this.dict.ContainsKey("hbminipref"))
                    int.TryParse(this.dict["hbminipref"], out miniPrefIndex);
                this.exComboBox13.SelectedIndex = miniPrefIndex;
                this.exComboBox11.Items.Add(new ReSubmitForm.ShipItem("はこBOON mini", -1));
            }
            // A custom slot whose shipname is empty or missing is skipped. For example, filled
            // slots 1 and 3 become consecutive list entries, and GetValues later writes them back
            // as slots 1 and 2.
            for (int index = 1; index <= 10; ++index)
            {
                string key1 = string.Format("shipname{0}", index);
                string name = !this.dict.ContainsKey(key1) ? string.Empty : this.dict[key1];
                if (!string.IsNullOrEmpty(name))
                {
                    string key2 = string.Format("shipratelink{0}", index);
                    string url = !this.dict.ContainsKey(key2) ? string.Empty : this.dict[key2];
                    string key3 = string.Format("shipfee{0}", index);
                    string fee = !this.dict.ContainsKey(key3) ? string.Empty : this.dict[key3];
                    // price stays -1 when shipfee is empty. A non-empty fee that does not parse
                    // becomes 0, because TryParse sets its out value to 0 on failure. Commas are
                    // not stripped here as they are in GetNumber, so "1,000" also becomes 0.
                    int price = -1;
                    if (!string.IsNullOrEmpty(fee))
                        int.TryParse(fee, out price);
                    ReSubmitForm.ShipItem shipItem = new ReSubmitForm.ShipItem(name, url, price);
                    string key4 = string.Format("longdistshipping{0}", index);
                    // Regional prices are read only when the slot's longdistshipping is exactly
                    // "1". Each follows the same rule of -1 for an empty value and is passed to
                    // SetPrice in Hokkaido, Okinawa, isolated-island order.
                    if (string.Equals(!this.dict.ContainsKey(key4) ? string.Empty : this.dict[key4], "1"))
                    {
                        string key5 = string.Format("hokkaidoshipping{0}", index);
                        string str4 = !this.dict.ContainsKey(key5) ? string.Empty : this.dict[key5];
                        int hokkaido = -1;
                        if (!string.IsNullOrEmpty(str4))
                            int.TryParse(str4, out hokkaido);
                        string key6 = string.Format("okinawashipping{0}", index);
                        string str5 = !this.dict.ContainsKey(key6) ? string.Empty : this.dict[key6];
                        int okinawa = -1;
                        if (!string.IsNullOrEmpty(str5))
                            int.TryParse(str5, out okinawa);
                        string key7 = string.Format("isolatedislandshipping{0}", index);
                        string str6 = !this.dict.ContainsKey(key7) ? string.Empty : this.dict[key7];
                        int isolated = -1;
                        if (!string.IsNullOrEmpty(str6))
                            int.TryParse(str6, out isolated);
                        shipItem.SetPrice(hokkaido, okinawa, isolated);
                    }
                    this.exComboBox11.Items.Add(shipItem);
                }
            }
            // The first shipping entry is selected only when the list is non-empty; an empty list
            // keeps SelectedIndex at -1.
            if (this.exComboBox11.Items.Count != 0)
                this.exComboBox11.SelectedIndex = 0;
            if (this.dict.ContainsKey("shiptime"))
            {
                string value = this.dict["shiptime"];
                this.radioButton11.Checked = object.Equals(value, this.radioButton11.Tag);
                this.radioButton12.Checked = object.Equals(value, this.radioButton12.Tag);
            }
            this.exComboBox7.Items.Clear();
            // Bank names are collected from up to ten numbered keys in key order, skipping empty
            // ones.
            for (int index = 1; index <= 10; ++index)
            {
                string key = string.Format("bkname{0}", index);
                string str = !this.dict.ContainsKey(key) ? string.Empty : this.dict[key];
                if (!string.IsNullOrEmpty(str))
                    this.exComboBox7.Items.Add(str);
            }
            if (this.exComboBox7.Items.Count != 0)
                this.exComboBox7.SelectedIndex = 0;
            this.exComboBox8.Items.Clear();
            // Payment methods follow the same rule, and whether any were found also decides
            // checkBox15 below.
            for (int index = 1; index <= 10; ++index)
            {
                string key = string.Format("paymethod{0}", index);
                string str = !this.dict.ContainsKey(key) ? string.Empty : this.dict[key];
                if (!string.IsNullOrEmpty(str))
                    this.exComboBox8.Items.Add(str);
            }
            if (this.exComboBox8.Items.Count != 0)
                this.exComboBox8.SelectedIndex = 0;
            // checkBox11 is compared with a fixed string rather than with its Tag.
            this.checkBox11.Checked = this.dict.ContainsKey("auc_payment_ypmOK") && this.dict["auc_payment_ypmOK"] == "ypmOK";
            this.checkBox12.Checked = this.dict.ContainsKey("aspj1") && object.Equals(this.dict["aspj1"], this.checkBox12.Tag);
            this.checkBox13.Checked = this.dict.ContainsKey("aspj3") && object.Equals(this.dict["aspj3"], this.checkBox13.Tag);
            this.checkBox14.Checked = this.dict.ContainsKey("aspj4") && object.Equals(this.dict["aspj4"], this.checkBox14.Tag);
            // checkBox15 is not read from dict; it is checked exactly when at least one payment
            // method was loaded.
            this.checkBox15.Checked = this.exComboBox8.Items.Count != 0;
            if (this.dict.ContainsKey("retpolicy"))
            {
                string value = this.dict["retpolicy"];
                this.radioButton16.Checked = object.Equals(value, this.radioButton16.Tag);
                this.radioButton17.Checked = object.Equals(value, this.radioButton17.Tag);
            }
            this.textBox6.Text = !this.dict.ContainsKey("retpolicy_comment") ? string.Empty : this.dict["retpolicy_comment"];
            // Unlike the other radio groups, a missing shipschedule is not left alone: it checks
            // radioButton24, the choice that GetValues turns into removing the key.
            if (this.dict.ContainsKey("shipschedule"))
            {
                string value = this.dict["shipschedule"];
                this.radioButton21.Checked = object.Equals(value, this.radioButton21.Tag);
                this.radioButton22.Checked = object.Equals(value, this.radioButton22.Tag);
                this.radioButton23.Checked = object.Equals(value, this.radioButton23.Tag);
                this.radioButton25.Checked = object.Equals(value, this.radioButton25.Tag);
            }
            else
                this.radioButton24.Checked = true;
        }

        /// <summary>
        /// Writes the controls back into dict. Most unchecked options have their key removed, so
        /// dict keeps only the active settings. featuredAmount, giftSelected, charityOption and the
        /// shipping fees are written as empty strings instead.
        /// </summary>
        private void GetValues()
        {
            // When called from a thread other than the form's, the method runs itself again on the
            // UI thread through Invoke and waits, because the controls may only be read there.
            if (this.InvokeRequired)
            {
                this.Invoke(new ReSubmitForm.voidDelegate(this.GetValues));
            }
            else
            {
                // startDate plus 5 days is the fallback for building the end-day and end-time
                // items when nothing is selected.
                DateTime dateTime = this.startDate.AddDays(5.0);
                ReSubmitForm.EndDayItem endDayItem = this.exComboBox1.SelectedIndex == -1 ? new ReSubmitForm.EndDayItem(dateTime) : (ReSubmitForm.EndDayItem)this.exComboBox1.SelectedItem;
                ReSubmitForm.EndTimeItem endTimeItem = this.exComboBox2.SelectedIndex == -1 ? new ReSubmitForm.EndTimeItem(dateTime) : (ReSubmitForm.EndTimeItem)this.exComboBox2.SelectedItem;
                // Closing date, closing time and duration all come from the end-time item relative
                // to startDate. The date and time are also copied to tmpClosingDate and
                // tmpClosingTime.
                this.dict["ClosingDate"] = this.dict["tmpClosingDate"] = endTimeItem.GetClosingDate(this.startDate).ToString();
                this.dict["ClosingTime"] = this.dict["tmpClosingTime"] = endTimeItem.Value.ToString();
                this.dict["Duration"] = endTimeItem.GetDuration(this.startDate).ToString();
                this.dict["Title"] = this.textBox1.Text;
                // GetDescription turns the editor text into the stored Description, and the result
                // is also kept in the description field. An escaped copy goes to Description_rte
                // or Description_plain, depending on which format button is checked.
                this.dict["Description"] = this.description = this.GetDescription(this.textBox2.Text);
                if (this.radioButton4.Checked)
                    this.dict["Description_rte"] = this.GetEscape(this.textBox2.Text);
                if (this.radioButton5.Checked)
                    this.dict["Description_plain"] = this.GetEscape(this.textBox2.Text);
                // Both _work copies are removed on every save, so no earlier working text stays in
                // dict.
                this.dict.Remove("Description_rte_work");
                this.dict.Remove("Description_plain_work");
                if (this.radioButton4.Checked)
                    this.dict["submit_description"] = this.radioButton4.Tag.ToString();
                if (this.radioButton5.Checked)
                    this.dict["submit_description"] = this.radioButton5.Tag.ToString();
                // With radioButton1 checked, StartPrice comes from numericUpDown1 and
                // StartPrice_num is removed. In the other two sales modes the start price is the
                // buy price from numericUpDown2, which is also written to StartPrice_num. Values
                // are written as display text, and GetNumber reads them back after stripping
                // commas.
                this.dict["StartPrice"] = this.radioButton1.Checked ? this.numericUpDown1.Text : this.numericUpDown2.Text;
                this.dict["BidOrBuyPrice"] = this.numericUpDown2.Text;
                this.dict["Quantity"] = this.numericUpDown3.Text;
                this.dict["ReservePrice"] = this.numericUpDown4.Text;
                if (!this.radioButton1.Checked)
                    this.dict["StartPrice_num"] = this.numericUpDown2.Text;
                else
                    this.dict.Remove("StartPrice_num");
                if (this.radioButton1.Checked)
                    this.dict["salesmode"] = this.radioButton1.Tag.ToString();
                if (this.radioButton2.Checked)
                    this.dict["salesmode"] = this.radioButton2.Tag.ToString();
                if (this.radioButton3.Checked)
                    this.dict["salesmode"] = this.radioButton3.Tag.ToString();
                // Offer is "1" only in the sales mode of radioButton3, and "0" otherwise.
                this.dict["Offer"] = this.radioButton3.Checked ? "1" : "0";
                this.dict["numResubmit"] = this.exComboBox3.SelectedIndex.ToString();
                this.dict["markdown_ratio"] = ((this.exComboBox4.SelectedIndex + 1) * 5).ToString();
                if (this.checkBox1.Checked)
                    this.dict["markdown"] = this.checkBox1.Tag.ToString();
                else
                    this.dict.Remove("markdown");
                if (this.radioButton13.Checked)
                    this.dict["istatus"] = this.radioButton13.Tag.ToString();
                if (this.radioButton14.Checked)
                    this.dict["istatus"] = this.radioButton14.Tag.ToString();
                if (this.radioButton15.Checked)
                    this.dict["istatus"] = this.radioButton15.Tag.ToString();
                if (!string.IsNullOrEmpty(this.textBox3.Text))
                    this.dict["istatus_comment"] = this.textBox3.Text;
                else
                    this.dict.Remove("istatus_comment");
                if (this.radioButton6.Checked)
                    this.dict["charityOption"] = "";
                if (this.radioButton7.Checked)
                    this.dict["charityOption"] = this.radioButton7.Tag.ToString();
                if (this.radioButton8.Checked)
                    this.dict["charityOption"] = this.radioButton8.Tag.ToString();
                // minBidRating is always written, as "0" when checked and "-5" otherwise.
                // SetValues compares the value with checkBox6's Tag, so the box reloads as checked
                // only when the written value equals that Tag.
                this.dict["minBidRating"] = this.checkBox6.Checked ? "0" : "-5";
                if (this.checkBox7.Checked)
                    this.dict["badRatingRatio"] = this.checkBox7.Tag.ToString();
                else
                    this.dict.Remove("badRatingRatio");
                if (this.checkBox8.Checked)
                    this.dict["bidCreditLimit"] = this.checkBox8.Tag.ToString();
                else
                    this.dict.Remove("bidCreditLimit");
                if (this.checkBox9.Checked)
                    this.dict["AutoExtension"] = this.checkBox9.Tag.ToString();
                else
                    this.dict.Remove("AutoExtension");
                if (this.checkBox10.Checked)
                    this.dict["CloseEarly"] = this.checkBox10.Tag.ToString();
                else
                    this.dict.Remove("CloseEarly");
                // A featured amount of 0 is written as an empty string. GetNumber reads an empty
                // string as 0, so the control returns to 0 on reload.
                this.dict["featuredAmount"] = this.numericUpDown5.Value == 0.0M ? string.Empty : this.numericUpDown5.Text;
                if (this.checkBox2.Checked)
                    this.dict["boldSelected"] = this.checkBox2.Tag.ToString();
                else
                    this.dict.Remove("boldSelected");
                // Highlight is written only when checkBox3 is both checked and enabled, so a
                // disabled box drops the key even if it stays checked.
                if (this.checkBox3.Checked && this.checkBox3.Enabled)
                    this.dict["highlightlistingSelected"] = this.checkBox3.Tag.ToString();
                else
                    this.dict.Remove("highlightlistingSelected");
                if (this.checkBox4.Checked)
                    this.dict["wrappingSelected"] = this.checkBox4.Tag.ToString();
                else
                    this.dict.Remove("wrappingSelected");
                if (this.checkBox5.Checked)
                    this.dict["affiliate"] = this.checkBox5.Tag.ToString();
                else
                    this.dict.Remove("affiliate");
                // Index 0 becomes an empty string and any other index becomes index + 1, the
                // inverse of SetValues.
                this.dict["giftSelected"] = this.exComboBox5.SelectedIndex == 0 ? string.Empty : (1 + this.exComboBox5.SelectedIndex).ToString();
                if (this.checkBox19.Checked)
                    this.dict["salesContract"] = this.checkBox19.Tag.ToString();
                else
                    this.dict.Remove("salesContract");
                if (this.radioButton21.Checked)
                    this.dict["shipschedule"] = this.radioButton21.Tag.ToString();
                if (this.radioButton22.Checked)
                    this.dict["shipschedule"] = this.radioButton22.Tag.ToString();
                if (this.radioButton23.Checked)
                    this.dict["shipschedule"] = this.radioButton23.Tag.ToString();
                if (this.radioButton25.Checked)
                    this.dict["shipschedule"] = this.radioButton25.Tag.ToString();
                // radioButton24 stands for having no ship schedule and removes the key; SetValues
                // checks it when the key is missing.
                if (this.radioButton24.Checked)
                    this.dict.Remove("shipschedule");
                // The location index is written unchanged, and an empty city removes its key.
                this.dict["loc_cd"] = this.exComboBox6.SelectedIndex.ToString();
                if (!string.IsNullOrEmpty(this.textBox4.Text))
                    this.dict["city"] = this.textBox4.Text;
                else
                    this.dict.Remove("city");
                if (this.radioButton9.Checked)
                    this.dict["shipping"] = this.radioButton9.Tag.ToString();
                if (this.radioButton10.Checked)
                    this.dict["shipping"] = this.radioButton10.Tag.ToString();
                // Index 0 means no size or weight, so the key is removed. Weight is written as the
                // value from weights, not as the index.
                if (this.exComboBox9.SelectedIndex > 0)
                    this.dict["itemsize"] = this.exComboBox9.SelectedIndex.ToString();
                else
                    this.dict.Remove("itemsize");
                if (this.exComboBox10.SelectedIndex > 0)
                    this.dict["itemweight"] = this.weights[this.exComboBox10.SelectedIndex].ToString();
                else
                    this.dict.Remove("itemweight");
                // ypkOK and intlOK are always written, as "1" or "0", even when unchecked.
                this.dict["ypkOK"] = this.checkBox16.Checked ? "1" : "0";
                this.dict["intlOK"] = this.checkBox17.Checked ? "1" : "0";
                if (this.radioButton18.Checked)
                    this.dict["shippinginput"] = this.radioButton18.Tag.ToString();
                if (this.radioButton19.Checked)
                    this.dict["shippinginput"] = this.radioButton19.Tag.ToString();
                if (this.radioButton20.Checked)
                    this.dict["shippinginput"] = this.radioButton20.Tag.ToString();
                // sizes is read at the size combo's index, so sizes must have at least as many
                // entries as exComboBox9.
                int size = this.sizes[this.exComboBox9.SelectedIndex];
                int weightIndex = this.exComboBox10.SelectedIndex;
                // In beta, when the shipping list contains one of the three option names, the size
                // value from sizes (not its index) and the weight index overwrite the itemsize and
                // itemweight written above. The same values go to delivery_size and
                // delivery_weight, and a 0 size or weight index is written as an empty string
                // rather than removed.
                if (this.isBeta && (this.exComboBox11.Items.Contains("ヤフネコ!パック (宅急便)") || this.exComboBox11.Items.Contains("はこBOON") || this.exComboBox11.Items.Contains("ゆうパック (お手軽版)")))
                {
                    this.dict["delivery_size"] = this.dict["itemsize"] = size == 0 ? string.Empty : size.ToString();
                    this.dict["delivery_weight"] = this.dict["itemweight"] = weightIndex == 0 ? string.Empty : weightIndex.ToString();
                }
                // All shipping flags and the hbmini and long-distance extras are removed first, so
                // an option no longer in the list does not keep a stale "yes". The loop below sets
                // flags only for entries still present.
                this.dict.Remove("is_other_ship");
                this.dict.Remove("is_yahuneko_nekoposu_ship");
                this.dict.Remove("is_yahuneko_taqbin_compact_ship");
                this.dict.Remove("is_yahuneko_taqbin_ship");
                this.dict.Remove("is_jp_yupacket_official_ship");
                this.dict.Remove("is_jp_yupack_official_ship");
                this.dict.Remove("is_hb_ship");
                this.dict.Remove("hb_ship_fee");
                this.dict.Remove("longdistshipping0");
                this.dict.Remove("hb_hokkaido_ship_fee");
                this.dict.Remove("hb_okinawa_ship_fee");
                this.dict.Remove("hb_isolatedisland_ship_fee");
                this.dict.Remove("is_hbmini_ship");
                this.dict.Remove("selectedHacoboonMiniCvsPref");
                // slot numbers the custom entries from 1 in list order, regardless of the slot
                // numbers they were loaded from.
                int slot = 1;
                foreach (ReSubmitForm.ShipItem shipItem in this.exComboBox11.Items)
                {
                    // A null entry ends the scan: later entries are not written, and the trailing
                    // loop clears their slot numbers.
                    if (shipItem == null)
                        break;
                    // Each preset entry is matched through ShipItem.Equals against its label and
                    // only sets its "yes" flag; preset entries take no slot number.
                    if (shipItem.Equals("ヤフネコ!パック (ネコポス)"))
                        this.dict["is_yahuneko_nekoposu_ship"] = "yes";
                    else if (shipItem.Equals("ヤフネコ!パック (宅急便ｺﾝﾊﾟｸﾄ)"))
                        this.dict["is_yahuneko_taqbin_compact_ship"] = "yes";
                    else if (shipItem.Equals("ヤフネコ!パック (宅急便)"))
                        this.dict["is_yahuneko_taqbin_ship"] = "yes";
                    else if (shipItem.Equals("ゆうパケット (お手軽版)"))
                        this.dict["is_jp_yupacket_official_ship"] = "yes";
                    else if (shipItem.Equals("ゆうパック (お手軽版)"))
                        this.dict["is_jp_yupack_official_ship"] = "yes";
                    else if (!shipItem.Equals("はこBOON"))
                    {
                        // The entry that equals "はこBOON" writes nothing. The hbmini entry stores
                        // the exComboBox13 index in miniPref and in selectedHacoboonMiniCvsPref.
                        if (shipItem.Equals("はこBOON mini"))
                        {
                            this.dict["is_hbmini_ship"] = "yes";
                            this.miniPref = this.exComboBox13.SelectedIndex;
                            this.dict["selectedHacoboonMiniCvsPref"] = this.miniPref.ToString();
                        }
                        else
                        {
                            // Every other entry is a custom option, written to the next free slot
                            // with is_other_ship set.
                            string key1 = string.Format("shipname{0}", slot);
                            string key2 = string.Format("shipratelink{0}", slot);
                            string key3 = string.Format("shipfee{0}", slot);
                            string key4 = string.Format("longdistshipping{0}", slot);
                            string key5 = string.Format("hokkaidoshipping{0}", slot);
                            string key6 = string.Format("okinawashipping{0}", slot);
                            string key7 = string.Format("isolatedislandshipping{0}", slot);
                            this.dict["is_other_ship"] = "yes";
                            this.dict[key1] = shipItem.Name;
                            // The rate link is kept only outside beta, for a non-empty URL and a
                            // negative price; otherwise its key is removed. For example, an entry
                            // with a URL and price -1 keeps its link, while one with price 500
                            // loses it.
                            if (!this.isBeta && !string.IsNullOrEmpty(shipItem.URL) && shipItem.Price < 0)
                                this.dict[key2] = shipItem.URL;
                            else
                                this.dict.Remove(key2);
                            string fee;
                            // The fee is written only when radioButton9 is checked, the entry has
                            // no URL and its price is 0 or more. Otherwise the key is set to an
                            // empty string, not removed.
                            if (this.radioButton9.Checked && string.IsNullOrEmpty(shipItem.URL) && shipItem.Price >= 0)
                            {
                                fee = shipItem.Price.ToString();
                            }
                            else
                                fee = string.Empty;
                            this.dict[key3] = fee;
                            // The long-distance flag depends on checkBox18 being enabled, not
                            // checked, together with the entry's LongFlag.
                            if (this.checkBox18.Enabled && shipItem.LongFlag)
                                this.dict[key4] = "1";
                            else
                                this.dict.Remove(key4);
                            if (this.isBeta)
                            {
                                // In beta each regional price is written when the long-distance
                                // condition holds and the price is not -1. Otherwise, including
                                // the -1 that SetValues uses for an empty value, it becomes an
                                // empty string.
                                this.dict[key5] = this.checkBox18.Enabled && shipItem.LongFlag && shipItem.Hokkaido != -1 ? shipItem.Hokkaido.ToString() : string.Empty;
                                this.dict[key6] = this.checkBox18.Enabled && shipItem.LongFlag && shipItem.Okinawa != -1 ? shipItem.Okinawa.ToString() : string.Empty;
                                this.dict[key7] = this.checkBox18.Enabled && shipItem.LongFlag && shipItem.Isolated != -1 ? shipItem.Isolated.ToString() : string.Empty;
                            }
                            ++slot;
                        }
                    }
                }
                // Clears the slots after the last one written, up to 10. Names, links and
                // long-distance flags are removed, while fees and, in beta, regional prices are
                // set empty. When radioButton19 or radioButton20 is checked, those empty keys are
                // removed as well. For example, with two custom entries, slots 3 to 10 are
                // cleared.
                for (; slot <= 10; ++slot)
                {
                    string key1 = string.Format("shipname{0}", slot);
                    string key2 = string.Format("shipratelink{0}", slot);
                    string key3 = string.Format("shipfee{0}", slot);
                    string key4 = string.Format("longdistshipping{0}", slot);
                    string key5 = string.Format("hokkaidoshipping{0}", slot);
                    string key6 = string.Format("okinawashipping{0}", slot);
                    string key7 = string.Format("isolatedislandshipping{0}", slot);
                    this.dict[key3] = string.Empty;
                    this.dict.Remove(key4);
                    if (this.isBeta)
                    {
                        this.dict[key5] = string.Empty;
                        this.dict[key6] = string.Empty;
                        this.dict[key7] = string.Empty;
                    }
                    if (this.radioButton19.Checked || this.radioButton20.Checked)
                    {
                        this.dict.Remove(key2);
                        this.dict.Remove(key3);
                        this.dict.Remove(key4);
                        this.dict.Remove(key5);
                        this.dict.Remove(key6);
                        this.dict.Remove(key7);
                    }
                    this.dict.Remove(key1);
                    this.dict.Remove(key2);
                }
                if (this.radioButton11.Checked)
                    this.dict["shiptime"] = this.radioButton11.Tag.ToString();
                if (this.radioButton12.Checked)
                    this.dict["shiptime"] = this.radioButton12.Tag.ToString();
                // Bank names and payment methods are written back by list position to keys 1 to
                // 10. Positions past the end of the list are removed, and so is every key when the
                // combo is disabled.
                for (int index = 0; index < 10; ++index)
                {
                    string key = string.Format("bkname{0}", index + 1);
                    if (index < this.exComboBox7.Items.Count && this.exComboBox7.Enabled)
                        this.dict[key] = this.exComboBox7.Items[index].ToString();
                    else
                        this.dict.Remove(key);
                }
                for (int index = 0; index < 10; ++index)
                {
                    string key = string.Format("paymethod{0}", index + 1);
                    if (index < this.exComboBox8.Items.Count && this.exComboBox8.Enabled)
                        this.dict[key] = this.exComboBox8.Items[index].ToString();
                    else
                        this.dict.Remove(key);
                }
                if (this.checkBox11.Checked)
                {
                    this.dict["dskPayment"] = "ypmOK";
                    this.dict["ypmOK"] = "1";
                }
                else
                {
                    this.dict.Remove("auc_payment_ypmOK");
                    this.dict.Remove("ypmOK");
                }
                if (this.checkBox12.Checked)
                    this.dict["aspj1"] = this.checkBox12.Tag.ToString();
                else
                    this.dict.Remove("aspj1");
                if (this.checkBox13.Checked)
                    this.dict["aspj3"] = this.checkBox13.Tag.ToString();
                else
                    this.dict.Remove("aspj3");
                if (this.checkBox14.Checked)
                    this.dict["aspj4"] = this.checkBox14.Tag.ToString();
                else
                    this.dict.Remove("aspj4");
                if (this.radioButton16.Checked)
                    this.dict["retpolicy"] = this.radioButton16.Tag.ToString();
                if (this.radioButton17.Checked)
                    this.dict["retpolicy"] = this.radioButton17.Tag.ToString();
                if (!string.IsNullOrEmpty(this.textBox6.Text))
                    this.dict["retpolicy_comment"] = this.textBox6.Text;
                else
                    this.dict.Remove("retpolicy_comment");
            }
        }

        /// <summary>
        /// Reads an integer from dict after stripping commas, so "1,200" gives 1200. A missing key,
        /// an empty value or any text that does not parse gives 0, because TryParse writes 0 on
        /// failure; callers clamp negatives or treat 0 as the default.
        /// </summary>
        private int GetNumber(string key)
        {
            int result = 0;
            if (this.dict.ContainsKey(key))
                int.TryParse(this.dict[key].Replace(",", ""), out result);
            return result;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            try
            {
                // When the caption is the close caption, the form just closes; otherwise the
                // values are checked and the background work starts.
                if (this.button1.Text.Equals("閉じる"))
                {
                    this.Close();
                }
                else
                {
                    // Nothing starts unless CheckValues returns true.
                    if (!this.CheckValues())
                        return;
                    // The worker starts before the dialog is shown, because ShowDialog blocks
                    // until exForm closes. The argument 1 reaches the worker's DoWork handler.
                    this.backgroundWorker1.RunWorkerAsync(1);
                    // exForm is reused across clicks and created again only when it is null or
                    // disposed, with its cancel event routed to exForm_CancelEvent. Its button is
                    // disabled first, and ShowDialog is skipped when the form is already visible.
                    if (this.exForm == null || this.exForm.IsDisposed)
                        this.exForm = new Utilities.ExForm(new EventHandler(this.exForm_CancelEvent));
                    this.exForm.button.Enabled = false;
                    if (this.exForm.Visible)
                        return;
                    this.exForm.ShowDialog(this);
                }
            }
            catch (Exception ex)
            {
                // Any exception from this handler is reported through ShowError.
                this.ShowError(ex);
            }
        }

        /// <summary>
        /// Inserts image tags taken from the clipboard into the description editor.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            try
            {
                // When the clipboard holds no text, the handler ends without changing the editor.
                if (!Clipboard.ContainsText())
                    return;
                string input = Clipboard.GetText();
                string tags = string.Empty;
                // Each match runs from "<img" or "<IMG" lazily to the first following ">", and
                // each tag is followed by "<br />" and CRLF. For example, clipboard text "a<img
                // src=x>b<IMG src=y>" gives "<img src=x><br />\r\n<IMG src=y><br />\r\n".
                foreach (Match match in Regex.Matches(input, "<(img|IMG).+?>"))
                    tags = tags + match.Value + "<br />\r\n";
                // The tags replace the current selection, or are inserted at the caret when
                // nothing is selected. When the clipboard holds no image tags, the selected text
                // is simply deleted.
                this.textBox2.Text = this.textBox2.Text.Substring(0, this.textBox2.SelectionStart) + tags + this.textBox2.Text.Substring(this.textBox2.SelectionStart + this.textBox2.SelectionLength);
            }
            catch (Exception ex)
            {
                this.ShowError(ex);
            }
        }

        private void button3_Click(object sender, EventArgs e)
        {
            try
            {
                // LoadValue reports success as a boolean. The message, saying the title and
                // description were or were not replaced, is padded with spaces to Program.MsgPad
                // characters and shown through ShowError with an information or warning icon.
                if (this.LoadValue())
                    this.ShowError(("タイトルと商品説明の差し替えに成功しました。").PadRight(Program.MsgPad), MessageBoxIcon.Asterisk);
                else
                    this.ShowError(("タイトルと商品説明の差し替えに失敗しました。").PadRight(Program.MsgPad), MessageBoxIcon.Exclamation);
            }
            catch (Exception ex)
            {
                this.ShowError(ex);
            }
        }
    }
}
