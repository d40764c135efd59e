/*
 * A Button that, when Menu is set, draws a small downward triangle near its right edge and opens
 * that ContextMenuStrip on a left mouse press. The menu can be assigned directly or filled through
 * AddBasicItemsToContextMenu, which can also forward item clicks through MenuItemClicked.
 */
using SolvaVex.Core.UI.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SolvaVex.Core.UI
{
    public class MenuButton : Button
    {
        private IContainer components;

        [DefaultValue(null)]
        public ContextMenuStrip Menu { get; set; }

        [DefaultValue(false)]
        public bool ShowMenuUnderCursor { get; set; }

        public event System.EventHandler<ToolStripItemClickedEventArgs> MenuItemClicked;

        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            base.OnMouseDown(mevent);
        
            // The menu opens on press, not release. The location is in button coordinates, so (0,
            // Height) puts it under the bottom-left corner.
            if (Menu != null && mevent.Button == MouseButtons.Left)
            {
                Point menuLocaltion;
                if (ShowMenuUnderCursor)
                    menuLocaltion = mevent.Location;
                else
                    menuLocaltion = new Point(0, this.Height);
                Menu.Show(this, menuLocaltion);
            }
        }


        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);

            if (Menu != null)
            {
                // Draw drop down glyph
                Rectangle bounds = this.ClientRectangle;
                // For a 100 by 23 button the triangle spans (86,10), (93,10) and (89,14): 7 pixels
                // wide, 4 tall, ending 7 pixels from the right edge, and drawn in the shadow
                // colour when the button is disabled.
                int arrowY = bounds.Height / 2 - 1;
                int arrowX = bounds.Width - 14;

                Brush brush = this.Enabled ? SystemBrushes.ControlText : SystemBrushes.ButtonShadow;
                Point[] points = new Point[3] { new Point(arrowX, arrowY),
                                            new Point(arrowX + 7, arrowY),
                                            new Point(arrowX + 3, arrowY + 4)};
                pevent.Graphics.FillPolygon(brush, points);
            }
        }




        /// <summary>
        /// ClearOldList replaces Menu with a new empty strip; otherwise items are appended, and a
        /// strip is created only if none exists. Each call with AddEventHandler true subscribes
        /// once more, so repeated calls on one strip raise MenuItemClicked once per subscription
        /// for each click.
        /// </summary>
        public void AddBasicItemsToContextMenu(List<ToolStripMenuItem> ItemsToDisplay,Boolean AddEventHandler = true, Boolean ClearOldList = true)
        {

            if(ClearOldList == true)
            {
                Menu = null;
                Menu = new ContextMenuStrip();
            }

            if (Menu == null)
            {
                Menu = new ContextMenuStrip();
            }

            Menu.Items.AddRange(ItemsToDisplay.ToArray());

            if (AddEventHandler == true)
            {
                Menu.ItemClicked += Menu_ItemClicked;
            }

        }



        private void Menu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Passes the strip as sender, not this button.
            MenuItemClicked?.Invoke(sender, e);
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
