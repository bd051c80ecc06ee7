using System;
using System.Windows.Forms;

namespace PelteVik.ContactClipboard
{
    public partial class TemplateEdit : Form
    {
        CopyPaste paster;

        public TemplateEdit()
        {
            InitializeComponent();
            
        }

        public void SetRef(CopyPaste paster)
        {
            this.paster = paster;
        }

        string[] fieldArray;
        string[] valueArray;

        string templateText;

        private void TemplateEdit_Load(object sender, EventArgs e)
        {
            //Load template file and populate the box
            string[] templateArray;
            // LoadFile never returns null, but an empty template file gives a zero-length array.
            templateArray = paster.LoadFile(paster.GetPath());

            //get results
            if (templateArray.Length == 0)
            {
                return;
            }

            fieldArray = new string[templateArray.Length];
            valueArray = new string[templateArray.Length];


            string fieldName;
            string fieldAndValue;

            //split array
            for (int i = 0; i < templateArray.Length; i++)
            {

                fieldAndValue = templateArray[i];
                //Get the field name
                fieldName = fieldAndValue.Substring(0, fieldAndValue.IndexOf("<") < 0 ? fieldAndValue.Length : fieldAndValue.IndexOf("<")).Trim();

                
                fieldArray[i] = fieldName;

                //Get the text inside the angle brackets

                String evalThis = "";

                // A value is set only for lines with "#!" before "!#"; other lines keep a null
                // value, which adds nothing when joined.
                if (fieldAndValue.Contains("#!") && fieldAndValue.Contains("!#") && (fieldAndValue.IndexOf("#!") < fieldAndValue.IndexOf("!#")))
                {
                    //Get the javascript value
                    evalThis = fieldAndValue.Substring(fieldAndValue.IndexOf("#!") + 2, (fieldAndValue.IndexOf("!#") - (fieldAndValue.IndexOf("#!") + 2)));
                    // fieldName is cut before the first '<', so IndexOf("<") is -1 and the label
                    // branch is always taken.
                    if (fieldName.IndexOf("<") != 0)
                        valueArray[i] = fieldName + ": Value?";
                    else valueArray[i] = "Value?";
                    


                    
                }
                
                
                

                

            }

            for (int i = 0; i < fieldArray.Length; i++)
            {
                // templateText starts as null; += treats null as empty, so the first line has no
                // stray text.
                templateText += fieldArray[i] + valueArray[i] + Environment.NewLine;
            }

            TemplateBox.Text = templateText;
            
        }

        private void Close_Click(object sender, EventArgs e)
        {
            // Dispose closes the form and ends the ShowDialog call in PasteCommand.
            Dispose();
        }
    }
}
