/*
 * Shows a message in a panel with an OK button and, when a Uri is given, a link label along the
 * bottom. The constructor stores the message and Uri, InitializePanel builds the bottom controls
 * from them, and UpdateFromTheme styles the text. OK returns Success. Clicking the link either
 * opens a nested InfoPanel for resource addresses or launches the URL.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ZaltaVex.Licensing.v4;

namespace ZaltaVex.Licensing.v4
{
	/// <summary>
	/// Informational panel that displays a message and an optional link.
	/// </summary>
	/// <exclude />
	public class InfoPanel : SuperFormPanel
	{
		#region Fields
		internal System.ComponentModel.IContainer Components;

		internal Uri AdditionalInfoUri;
		internal TextPanel InfoText;
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of <see cref="InfoPanel"/>.
		/// </summary>
		public InfoPanel( string message, Uri additionalInfoUri )
			: base( null )
		{
            Check.NotNull(message, "message");

			InitializeComponent();

			// DockPadding.All overwrites every side, so it must be set before Bottom; the result
			// is 8 pixels on three sides and 32 at the bottom.
			this.DockPadding.All = 8;
			this.DockPadding.Bottom = 32;
			AdditionalInfoUri = additionalInfoUri;
			this.InfoText.Text = message;
		}
		#endregion

		#region Methods
		/// <exclude />
        protected override void Dispose(bool disposing)
        {
            if ( disposing )
            {
                // InitializeComponent never assigns Components, so it may still be null here.
                if( this.Components != null )
                    this.Components.Dispose();
            }
            base.Dispose( disposing );
        }

		#region Windows Form Designer generated code
		/// <exclude />
		private void InitializeComponent()
		{
			this.InfoText = new TextPanel();
			this.SuspendLayout();
			// 
			// lblInfo
			// 
			this.InfoText.BackColor = System.Drawing.Color.Transparent;
			this.InfoText.Dock = System.Windows.Forms.DockStyle.Fill;
			this.InfoText.Location = new System.Drawing.Point( 8, 8 );
			this.InfoText.Name = "lblInfo";
			this.InfoText.Size = new System.Drawing.Size( 674, 381 );
			this.InfoText.TabIndex = 0;
			// 
			// InfoPanel
			// 
			this.Controls.Add( this.InfoText );
			this.Name = "InfoPanel";
			this.ResumeLayout( false );

		}
		#endregion

		#region Event Handlers
		private void lblMore_Click( object sender, EventArgs e )
		{
			ShadowLabel label = ( ShadowLabel )sender;

			if ( Toolbox.IsResourceAddress( label.Url ) )
			{

				// The nested panel gets the link text as its message and a null Uri, so it shows
				// no further link.
				this.ShowPanel( new InfoPanel( label.Url, null ), null );
			}
			else
			{
				UrlLauncher.TryOpenUrl( label.Url, true );
			}


		}

		private void btnOK_Click( object sender, System.EventArgs e )
		{
			this.Return( FormResult.Success );
		}
		#endregion

		#endregion

		#region v3 Protected

		/// <exclude />
		protected internal override void InitializePanel()
		{
			Button btnOK = this.AddBottomButton( "OK" );
			btnOK.Click += new EventHandler( btnOK_Click );

			// The link label only appears when the constructor received a non-null Uri.
			if ( AdditionalInfoUri != null )
			{
				Label label = this.AddBottomLabel( AdditionalInfoUri.ToString(), AdditionalInfoUri.ToString(), Images.WebLink_png );
				label.Click += new EventHandler( lblMore_Click );
			}

			btnOK.Focus();
			// OK is both the accept and cancel button, so Enter and Escape both return Success.
			this.MainForm.AcceptButton = btnOK;
			this.MainForm.CancelButton = btnOK;
		}

		/// <exclude />
		protected internal override void UpdateFromTheme()
		{
            base.UpdateFromTheme();

            this.InfoText.Font = this.MainForm.MediumFont;
			this.InfoText.ForeColor = this.GetThemeColor( Color.White, "Text" );
		}
		#endregion
	}
}
