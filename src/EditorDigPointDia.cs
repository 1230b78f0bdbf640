/*
 * Offers buttons that record an editing choice for a dig point and close the form. Each click
 * handler writes one Type value into the public type field before calling Close, so the choice
 * stays readable on the form object afterwards; OK closes without writing it.
 */
using System;
using System.Windows.Forms;

namespace Shuggy
{
    partial class EditorDigPointDia : Form
    {
        public EditorDigPoint digpoint = null;
        /// <summary>
        /// Suffix 0 matches the buttons labelled red, suffix 1 those labelled blue.
        /// </summary>
        public enum Type { None, AddArea0, AddArea1, RemoveAreas0, RemoveAreas1, AddPath0, AddPath1, RemovePaths0, RemovePaths1 };
        /// <summary>
        /// Stays None, the enum's first member and so its default, if only OK is clicked.
        /// </summary>
        public Type type;

        public EditorDigPointDia(EditorDigPoint digpoint)
        {
            InitializeComponent();
            this.digpoint = digpoint;
        }

        private void OK_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void setArea0_Click(object sender, EventArgs e)
        {
            type = Type.AddArea0;
            Close();
        }

        private void setArea1_Click(object sender, EventArgs e)
        {
            type = Type.AddArea1;
            Close();
        }

        private void addPath0_Click(object sender, EventArgs e)
        {
            type = Type.AddPath0;
            Close();
        }

        private void addPath1_Click(object sender, EventArgs e)
        {
            type = Type.AddPath1;
            Close();
        }

        private void removePath0_Click(object sender, EventArgs e)
        {
            type = Type.RemovePaths0;
            Close();
        }

        private void removePath1_Click(object sender, EventArgs e)
        {
            type = Type.RemovePaths1;
            Close();
        }

        private void removeArea0_Click(object sender, EventArgs e)
        {
            type = Type.RemoveAreas0;
            Close();
        }

        private void removeArea1_Click(object sender, EventArgs e)
        {
            type = Type.RemoveAreas1;
            Close();
        }


    }
}
