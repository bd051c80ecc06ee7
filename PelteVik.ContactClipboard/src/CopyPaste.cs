/*
 * Plugs into the host application. After logon, and only if the license check passes, it registers
 * a Tools menu command that opens the template editor. When the Primary Contacts view first loads,
 * it also adds a Copy Contact toolbar button. Clicking that button runs paste, which reads a
 * line-based template from the user's application-data folder (a default is written if the file is
 * absent), replaces each <FieldName> with that field of the current contact, drops blank and "-"
 * lines, and puts the joined text on the clipboard. ACTAPP, set in OnLoad, is used by every
 * handler, and the editor reads the template back through GetPath and LoadFile.
 */
using System;
using Act.UI;
using Act.Framework;
using Act.UI.Core;
using Act.Framework.Contacts;
using Act.Shared.Collections;
using System.Windows.Forms;
using Shared.Licensing;
using System.IO;
using System.Collections;
using PelteVik.ContactClipboard.Properties;
using System.ComponentModel;

namespace PelteVik.ContactClipboard
{
    public class CopyPaste : IPlugin
    {

        /// <summary>
        /// Host application kept from OnLoad; menu, view and contact access all go through it.
        /// </summary>
        public ActApplication ACTAPP;
        TemplateEdit tedit;

        /// <summary>
        /// Guards ActAppOnViewLoaded so the toolbar button is added at most once per plugin
        /// instance.
        /// </summary>
        bool blnExecuted;

        /// <summary>
        /// Runs on each logon. It adds nothing unless the license manager reports activation, and
        /// an exception during the check is shown and also stops setup.
        /// </summary>
        void ActAppOnAfterLogon(object sender, EventArgs eventArgs)
        {
            try
            {
                QLicenseManager license = QLicenseManager.GetInstance;
                license.Initialize();

                if (!license.IsActivated)
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            //Add command to menu bar
            // The command name must contain '&', because getParentName cuts at its last '&' to
            // find the parent menu; here that gives an empty parent name.
            addPluginCommand("&Copy Contact To Primary Contact", "Copy Contact To Primary Contact", PasteCommand);

            // Removing before adding keeps a single subscription across repeated logons;
            // ViewLoaded fires for every view, not only the target one.
            ACTAPP.ViewLoaded -= ActAppOnViewLoaded;
            ACTAPP.ViewLoaded += ActAppOnViewLoaded;
        }

        void ActAppOnBeforeLogoff(object sender, EventArgs eventArgs)
        {
            // Undoes the menu command added at logon, so the next logon can register it again.
            removePluginCommand("&Copy Contact To Primary Contact");

        }

        public CopyPaste()
        {
            blnExecuted = false;
        }

        public void OnLoad(ActApplication actApplication)
        {

            // All remaining setup waits for these events.
            actApplication.AfterLogon += ActAppOnAfterLogon;
            actApplication.BeforeLogoff += ActAppOnBeforeLogoff;

            ACTAPP = actApplication;
        }

        void ActAppOnViewLoaded(object sender, ViewEventArgs e)
        {
            if (blnExecuted) return;

            // what view are we looking at?
            string viewName = ACTAPP.CurrentViewName.ToUpper();

            if (viewName.Equals("PRIMARY CONTACTS"))
            {
                addToolbarButton(new EventHandler(paste), "Copy Contact", "Copy the contact to the clipboard");
                blnExecuted = true;
                // Once the button is added, the handler detaches itself so later view changes do
                // no work.
                ACTAPP.ViewLoaded -= ActAppOnViewLoaded;
            }
        }

        public void OnUnLoad()
        {
        }

        /// <summary>
        /// Returns the template file path, writing a six-line default template the first time. It
        /// returns null if the folder or file cannot be created; LoadFile then reports a read error
        /// and yields one empty line.
        /// </summary>
        public string GetPath()
        {
            string installFolder, filePath;

            Environment.SpecialFolder appFolder = Environment.SpecialFolder.ApplicationData;

            installFolder = Environment.GetFolderPath(appFolder);

            filePath = installFolder + "\\Contact Clipboard Pro\\TemplateDB.txt";

            if (!File.Exists(filePath))
            {

                try
                {

                    if (!(Directory.Exists(installFolder + "\\ContactClipboardPro")))
                    {
                        Directory.CreateDirectory(installFolder + "\\ContactClipboardPro");
                        
                    }

                    if (!(Directory.Exists(installFolder + "\\Contact Clipboard Pro")))
                    {
                        Directory.CreateDirectory(installFolder + "\\Contact Clipboard Pro");
                        

                    }

                    // The StreamWriter needs the "Contact Clipboard Pro" folder to exist, so the
                    // folder creation above must come first.
                    StreamWriter sw = new StreamWriter(filePath);

                    // The default lines hold no <...> placeholders, so paste copies them as
                    // literal text until the template is edited.
                    sw.WriteLine("&Home Address");
                    sw.WriteLine("&Home Postcode");
                    sw.WriteLine("&Work Address");
                    sw.WriteLine("Your Company Details");
                    sw.WriteLine("Your Full Name");
                    sw.WriteLine("Your Phone Number");


                    sw.Close();

                }
                catch (Exception e)
                {
                    MessageBox.Show("Could not write ", e.Message);
                    return null;
                }

            }

            return filePath;
        }


        /// <summary>
        /// Reads every line into a string array, so an empty file gives a zero-length array. On any
        /// read error it shows the message and returns a one-element array holding an empty string.
        /// </summary>
        public string[] LoadFile(string filePath)
        {
            ArrayList arrList;

            //create array list
            arrList = new ArrayList();

            string[] tArray;

            tArray = new string[] { "" };


            try
            {
                string line;

                StreamReader sr = new StreamReader(filePath);

                    while ((line = sr.ReadLine()) != null)
                    {
                        arrList.Add(line);
                    }

                // ArrayList.ToArray(typeof(string)) builds a typed array, so the cast to string[]
                // holds.
                tArray = (string[])arrList.ToArray(typeof(string));


                sr.Close();

            }

            catch (Exception e)
            {
                MessageBox.Show("Could not read ", e.Message);
                return new string[] { "" };

            }
            return tArray;
        }

        /// <summary>
        /// SetRef must come before ShowDialog, because the form's Load handler uses the reference
        /// to read the template.
        /// </summary>
        private void PasteCommand(string commandParam)
        {
            tedit = new TemplateEdit();
            tedit.SetRef(this);
            tedit.ShowDialog();
        }

        /// <summary>
        /// Expands each template line against the current contact and copies the result as text.
        /// Placeholders are replaced one per pass, taking the first '&lt;' each time, until no
        /// well-formed pair is left.
        /// </summary>
        void paste(object sender, EventArgs eventArgs)
        {
            String filename;

            //Load text file into an array
            string[] templateArray;

            int startIndex = 0;
            int endIndex = 0;
            String templatefieldname = "";
            String fieldValue = "";
            String line = "";
            String clipboardText = "";
            Object oValue = null;

            ContactFieldDescriptor oContactFieldDescriptor = null;

            filename = GetPath();

            templateArray = LoadFile(filename);

            for (int i = 0; i < templateArray.Length; i++)
            {

                // The substituted value becomes part of the line, so a value that itself contains
                // '<' and '>' is scanned again on the next pass.
                while (templateArray[i].Contains("<") && templateArray[i].Contains(">"))
                {
                    startIndex = templateArray[i].IndexOf('<');
                    endIndex = templateArray[i].IndexOf('>');

                    // Stops on a '>' before the first '<', or on an empty "<>", and leaves the
                    // rest of the line as it is. For example, "a>b<c>" gives start 3 and end 1, so
                    // the loop breaks.
                    if (startIndex >= endIndex || endIndex - startIndex <= 1)
                        break;

                    //Get the field name
                    templatefieldname = templateArray[i].Substring(startIndex + 1, endIndex - (startIndex + 1));

                    //Find the field descriptor for this field
                    oContactFieldDescriptor = GetContactFieldDescriptorFromTemplate(templatefieldname);

                    if (oContactFieldDescriptor == null)
                    {
                        // An unknown name is written into the output, so a misspelt placeholder
                        // shows up in the copied text.
                        fieldValue = "No field: " + templatefieldname;
                    }
                    else
                    {
                        oValue = oContactFieldDescriptor.GetValue(ACTAPP.ApplicationState.CurrentContact);

                        if (oValue == null)
                            fieldValue = "";
                        else
                            fieldValue = oValue.ToString();
                    }

                    line = "";

                    if (startIndex != 0)
                        line = templateArray[i].Substring(0, startIndex);

                    line = line + fieldValue;

                    // endIndex is always below Length here, so the remainder is always appended;
                    // it is empty when '>' is the last character.
                    if (endIndex < templateArray[i].Length)
                        line = line + templateArray[i].Substring(endIndex + 1, templateArray[i].Length - (endIndex + 1));

                    templateArray[i] = line;
                }

                // Lines that end up empty (for example, a lone placeholder whose field has no
                // value) and lines reading just "-" are left out of the output.
                if (templateArray[i].Trim().Equals(""))
                    continue;

                if (templateArray[i].Trim().Equals("-"))
                    continue;

                // A newline goes before every kept line except the first one kept.
                if (clipboardText.Length != 0)
                    clipboardText = clipboardText + "\r\n" + templateArray[i];
                else
                    clipboardText = clipboardText + templateArray[i];

            }

            // The clipboard is overwritten even when every line was dropped, leaving an empty
            // string on it.
            Clipboard.SetData(DataFormats.StringFormat, clipboardText);
        }

        /// <summary>
        /// Saves an array to the template file.
        /// Each index of array is seperated by '\n'
        /// </summary>
        /// <param name="contactArray">Array to be saved in file</param>
        public void SaveFile(string[] contactArray)
        {
            
            // GetPath may first create the file with defaults, which this then overwrites. A null
            // path makes the StreamWriter throw, and the message is shown.
            string path = GetPath();
            try
            {
                StreamWriter sw = new StreamWriter(path);
                for (int i = 0; i < contactArray.Length; i++)
                {
                    sw.WriteLine(contactArray[i]);
                }
                sw.Close();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }

        }

        /// <summary>
        /// Compares the name with each descriptor's DisplayName, ignoring case, and returns the
        /// first match, or null if none matches.
        /// </summary>
        private ContactFieldDescriptor GetContactFieldDescriptorFromTemplate(string templatefieldname)
        {
            // The descriptor list is fetched anew for every placeholder that paste resolves.
            ContactFieldDescriptor[] oContactFieldDescriptorArray = (ContactFieldDescriptor[])ACTAPP.ActFramework.Contacts.GetContactFieldDescriptors();

            for (int j = 0; j < oContactFieldDescriptorArray.Length; j++)
            {

                // Text up to the first ':' is dropped, once, so "Home:City" matches the field "City".
                // A leading ':' is kept, because IndexOf returns 0.
                if (j == 0 && templatefieldname.IndexOf(":") > 0)
                {
                    templatefieldname = templatefieldname.Substring(templatefieldname.IndexOf(":") + 1, templatefieldname.Length - (templatefieldname.IndexOf(":") + 1));
                }

                //Is this the property in the template array?
                if (oContactFieldDescriptorArray[j].DisplayName.ToUpper().Equals(templatefieldname.ToUpper()))
                {

                    return oContactFieldDescriptorArray[j];

                }

            }
            return null;
        }

        /// <summary>
        /// Registers the handler under commandName and adds a button to the Tools bar. An existing
        /// control with the same name is removed first, so repeated logons do not duplicate it.
        /// </summary>
        private void addPluginCommand(String commandName, String commandText, Act.UI.CommandHandler commandHandler)
        {
            if (commandBarControlExists(commandName))
            {
                removePluginCommand(commandName);
            }

            CommandBarButton newCommandBarButton = 
                new CommandBarButton(commandText, commandText, null, commandName, null, null);

            newCommandBarButton.Icon = Resources.paste_32;

            newCommandBarButton.DisplayStyle = CommandBarControl.ItemDisplayStyle.Default;

            ACTAPP.RegisterCommand(commandName, commandHandler, Act.UI.RegisterType.InMemory);
            
            ACTAPP.Explorer.CommandBarCollection["Tools"].ControlCollection[getParentName(commandName)].AddSubItem(newCommandBarButton);
        }

        private bool commandBarControlExists(string commandText)
        {
            return (ACTAPP.Explorer.CommandBarCollection["Tools"].ControlCollection[commandText] != null);
        }

        private String getParentName(string commandText)
        {
            return commandText.Substring(0, commandText.LastIndexOf("&"));
        }

        private void removePluginCommand(string commandText)
        {
            ACTAPP.RevokeCommand(commandText);

            // The control is looked up by name before it is removed from its parent.
            CommandBarControl commandBarToRemove = ACTAPP.Explorer.CommandBarCollection["Tools"].ControlCollection[commandText];

            ACTAPP.Explorer.CommandBarCollection["Tools"].ControlCollection[getParentName(commandText)].RemoveSubItem(commandBarToRemove);
        }

        /// <summary>
        /// Looks for a bar named "Contact Clipboard" (any case), removes its earlier "Copy Contact"
        /// buttons and adds the new one. If no bar has that name, no button is added.
        /// </summary>
        private void addToolbarButton(EventHandler clickHandler, string buttonText, string toolTip)
        {
            CommandBarButton newCommandBarButton =
                new CommandBarButton(buttonText, toolTip,
                clickHandler, "ContactClipboard.Copy", null, null);

            newCommandBarButton.Icon = Resources.paste_32;

            newCommandBarButton.DisplayStyle = CommandBarControl.ItemDisplayStyle.ImageAndText;

            CommandBar myCommandBar = null;
            for (int i = 0; i < ACTAPP.Explorer.CommandBarCollection.Count; i++)
            {
                myCommandBar = ACTAPP.Explorer.CommandBarCollection[i];

                // Only a name equal to "CONTACT CLIPBOARD" after upper-casing gets past both
                // tests.
                if (myCommandBar.Name.ToUpper().IndexOf("CLIPBOARD") == -1)
                    continue;

                if (!myCommandBar.Name.ToUpper().Equals("CONTACT CLIPBOARD"))
                    continue;

                // Removes every earlier "Copy Contact" button; after RemoveAt the same index is
                // checked again, since the next button has moved into it.
                for (int j = 0; j < myCommandBar.ControlCollection.Count; j++)
                {
                    if (myCommandBar.ControlCollection[j].Text.Equals("Copy Contact"))
                    {
                        myCommandBar.ControlCollection.RemoveAt(j--);
                    }
                }

                myCommandBar.ControlCollection.Add(newCommandBarButton);

                // The button is hidden and shown again right after being added. DoEvents then
                // processes pending window messages before the loop moves on.
                newCommandBarButton.IsVisible = false;
                newCommandBarButton.IsVisible = true;

                newCommandBarButton.Click += new CommandBarControl.ItemClicked(toolbarButton_Click);

                System.Windows.Forms.Application.DoEvents();
            }
        }

        /// <summary>
        /// Passes null sender and args, which paste does not use.
        /// </summary>
        private void toolbarButton_Click(object sender, EventArgs e)
        {
            paste(null, null);
        }
    }

    
}
