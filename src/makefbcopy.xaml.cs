using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace FFT
{
    /// <summary>
    /// Interaction logic for MakeFBCopy.xaml
    /// </summary>
    public partial class MakeFBCopy : Window
    {
        private struct DirInfo
        {
            public bool needsCreation;
            public string dirToCreate;
        }

        private HashSet<string> _existingFilenames;
        private NewNamesRep _rep;
        private string _newFilename;

        public MakeFBCopy(string filename, string fbname, HashSet<string> existingFilenames)
        {
            InitializeComponent();

            _existingFilenames = existingFilenames;

            _rep = new NewNamesRep(filename, fbname);
            gridMain.DataContext = _rep;
            txtNF.Focus();
        }

        /// <summary>
        /// The name of the new file
        /// </summary>
        public string Filename
        {
            get { return _newFilename; }
        }

        /// <summary>
        /// The description of the new fuelbed
        /// </summary>
        public string Description
        {
            get { return _rep.FuelbedDescProposed; }
        }

        /// <summary>
        /// Only a name containing a backslash can need a folder. The folder is resolved under the
        /// user fuelbed directory of the app root.
        /// </summary>
        private DirInfo NeedsDirectoryCreated(string proposedFilename)
        {
            DirInfo di = default(DirInfo);
            di.needsCreation = false;

            // see if filename includes a directory
            if (proposedFilename.Contains('\\'))
            {
                var userFbRoot = System.IO.Path.Combine(((App)(Application.Current)).FFTRootDirectory, Constants.FUELBED_DIR_USER);
                string userFilepath = System.IO.Path.Combine(userFbRoot, proposedFilename);
                string userDir = System.IO.Path.GetDirectoryName(userFilepath);
                if (!Directory.Exists(userDir))
                {
                    di.needsCreation = true;
                    di.dirToCreate = userDir;
                }
            }

            return di;
        }

        private void OnOK(object sender, RoutedEventArgs e)
        {
            // validate the new name as it's on the form
            var newnameString = _rep.FuelbedProposed;
            var newnameDescription = _rep.FuelbedDescProposed;

            string errorMessage = "";

            // handle whether or not an extension .xml accompanies or not
            DirInfo di = NeedsDirectoryCreated(newnameString);
            // The name validation allows only ".xml" or no extension, so "abc" becomes "abc.xml"
            // and "abc.xml" is kept.
            if (!newnameString.Contains('.'))
            {
                newnameString += ".xml";
            }
            // The duplicate check compares this user-directory-relative form, so
            // _existingFilenames must hold names in the same form.
            newnameString = Path.Combine(Constants.FUELBED_DIR_USER, newnameString);

            // search for existing filename
            if (_existingFilenames.Contains(newnameString))
            {
                errorMessage = string.Format("Duplicate filename: the file \"{0}\" already exists. " + "Please supply another name.", newnameString);
            }

            // Since the user has supplied directories in the path that don't exist yet, create them
            if (errorMessage.Length == 0)
            {
                // The folder is created only after the duplicate check passes, so a rejected name
                // leaves nothing on disk.
                if (di.needsCreation)
                {
                    Directory.CreateDirectory(di.dirToCreate);
                }

                // set the return member:  the filename the user wants to use ...
                _newFilename = newnameString;

                // mark this event as handled ...
                e.Handled = true;
                // Filename stays null unless this branch runs.
                this.DialogResult = true;
                this.Close();
            }
            if (errorMessage.Length > 0)
            {
                MessageBox.Show(errorMessage, "Error:");
            }
        }
        private void OnCancel(object sender, RoutedEventArgs e)
        {
            // mark this event as handled ...
            e.Handled = true;
            this.DialogResult = false;
            this.Close();
        }
    }
}
