using System.Windows.Forms;

namespace DalveVo
{
    /// <summary>
    /// Help->About: the program's name, version and build date.
    /// </summary>
    public partial class About : Form
    {
        public About()
        {
            InitializeComponent();
            lblName.Text = Application.ProductName;
            txtVersion.Text = string.Format("Version {0}", Properties.Resources.Version);
            txtBuildDate.Text = string.Format("Built {0}", Properties.Resources.BuildDate);
        }
    }
}
