using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.Xml.XPath;
using System.Web;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization.Formatters.Binary;

namespace BibWormNG {
    /// <summary>
    /// Zusammenfassung für Form1.
    ///
    /// WICHTIG: Wenn Sie den Namen dieser Klasse ändern, müssen Sie
    ///          die Null-Eigenschaft für alle ResX-Dateien ändern, auf die diese Datei verweist.
    ///          Ansonsten kann der Designer nicht korrekt mit den lokalisierten Ressourcen zusammenarbeiten,
    ///          die diesem Formular zugeordnet sind.
    /// </summary>
    public class Form1 : System.Windows.Forms.Form {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Die verwendeten Ressourcen bereinigen.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            // Managed components are released only on an explicit Dispose call, not when the
            // finalizer runs, where disposing is false.
            if( disposing ) {
                // The components field stays null until InitializeComponent assigns it.
                if (components != null) {
                    components.Dispose();
                }
            }
            // The base call runs on both paths so the form's own resources are always released.
            base.Dispose( disposing );
        }

        #region Vom Windows Form-Designer generierter Code
        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();

			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Text = "Form1";
        }
        #endregion
		
		public Form1()
		{
			//
			// Erforderlich für die Windows Form-Designerunterstützung
			//
			InitializeComponent();
		}
	}
}
