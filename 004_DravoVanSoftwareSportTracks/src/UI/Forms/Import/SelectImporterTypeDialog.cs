/*
 * Lets the user pick one file importer from a list and reports its id. The Importers setter fills
 * the owner-drawn list box, and SelectedTypeId both preselects a row and reads the choice back.
 * Every change of the list selection goes through RefreshSelection, which rewrites the stored id
 * from the selected item and enables OK only while a row is selected. Set Importers before
 * SelectedTypeId: with an empty list, RefreshSelection resets the id to Guid.Empty. OK, Enter or a
 * double-click closes with DialogResult.OK; Cancel or Escape closes with DialogResult.Cancel and
 * clears the id.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;

namespace DravoVanSoftware.SportTracks.UI.Forms.Import
{
   /// <summary>
   /// Asks which importer to use when several handle the same file extension. The importers are
   /// listed by name with their image; SelectedTypeId is the id of the chosen one (Guid.Empty when
   /// none is chosen).
   /// </summary>
   internal class SelectImporterTypeDialog : Form
   {
      private ListBox listImporters;
      private DravoVanSoftware.Common.Visuals.Button btnOk;
      private DravoVanSoftware.Common.Visuals.Button btnCancel;
      private ITheme theme;
      private IList<IFileImporter> importers = new List<IFileImporter>();
      /// <summary>
      /// Kept in step with the list selection by RefreshSelection; Guid.Empty means no importer is
      /// chosen.
      /// </summary>
      private Guid selectedTypeId = Guid.Empty;

      public SelectImporterTypeDialog()
      {
         listImporters = new ListBox();
         btnOk = new DravoVanSoftware.Common.Visuals.Button();
         btnCancel = new DravoVanSoftware.Common.Visuals.Button();
         SuspendLayout();

         listImporters.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
         listImporters.BorderStyle = BorderStyle.FixedSingle;
         // Rows are painted by listImporters_DrawItem at a fixed 26 pixels, which leaves room for
         // the 24-pixel image.
         listImporters.DrawMode = DrawMode.OwnerDrawFixed;
         listImporters.ItemHeight = 26;
         listImporters.IntegralHeight = false;
         listImporters.Location = new Point(12, 12);
         listImporters.Size = new Size(262, 134);
         listImporters.TabIndex = 0;
         listImporters.DrawItem += new DrawItemEventHandler(listImporters_DrawItem);
         // Every selection change, whether the user or code makes it, rewrites selectedTypeId and
         // the state of the OK button.
         listImporters.SelectedIndexChanged += delegate { RefreshSelection(); };
         // A double-click acts as OK only when a row is selected, because OK is disabled
         // otherwise.
         listImporters.DoubleClick += delegate { if (btnOk.Enabled) btnOk_Click(btnOk, EventArgs.Empty); };

         btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
         btnOk.DialogResult = DialogResult.OK;
         btnOk.Location = new Point(118, 158);
         btnOk.Size = new Size(75, 23);
         btnOk.TabIndex = 1;
         btnOk.Text = CommonResources.Text.ActionOk;
         btnOk.Click += new EventHandler(btnOk_Click);

         btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
         btnCancel.DialogResult = DialogResult.Cancel;
         btnCancel.Location = new Point(199, 158);
         btnCancel.Size = new Size(75, 23);
         btnCancel.TabIndex = 2;
         btnCancel.Text = CommonResources.Text.ActionCancel;
         btnCancel.Click += new EventHandler(btnCancel_Click);

         AcceptButton = btnOk;
         CancelButton = btnCancel;
         ClientSize = new Size(286, 193);
         Controls.Add(listImporters);
         Controls.Add(btnOk);
         Controls.Add(btnCancel);
         FormBorderStyle = FormBorderStyle.FixedDialog;
         MaximizeBox = false;
         MinimizeBox = false;
         ShowIcon = false;
         ShowInTaskbar = false;
         StartPosition = FormStartPosition.CenterParent;
         Text = Properties.Resources.UI_Forms_Import_SelectImporterTypeDialog;
         ResumeLayout(false);

         // Nothing is listed yet, so the dialog starts with OK disabled and the id at Guid.Empty.
         RefreshSelection();
      }

      /// <summary>
      /// The importers to choose from, in the order shown.
      /// </summary>
      public IList<IFileImporter> Importers
      {
         set
         {
            // A null list is treated as empty, so the loops over importers elsewhere never meet
            // null.
            importers = (value != null) ? value : new List<IFileImporter>();
            listImporters.Items.Clear();
            foreach (IFileImporter importer in importers)
            {
               listImporters.Items.Add(importer);
            }
            // Re-applies the current id to the new list: if that importer is listed its row is
            // selected, otherwise the id becomes Guid.Empty.
            SelectedTypeId = selectedTypeId;
         }
      }

      /// <summary>
      /// Setting it selects the listed importer with that id, if any.
      /// </summary>
      public Guid SelectedTypeId
      {
         get { return selectedTypeId; }
         set
         {
            selectedTypeId = value;
            // Clearing first means an id that is not listed leaves no row selected. The loop
            // compares with value rather than the field, because this selection change may already
            // have reset the field.
            listImporters.SelectedIndex = -1;
            for (int i = 0; i < importers.Count; i++)
            {
               if (importers[i].Id == value)
               {
                  listImporters.SelectedIndex = i;
                  break;
               }
            }
            // Runs even when the index did not change, so the field always ends as the selected
            // importer's id or Guid.Empty. For example, an id that no listed importer has leaves
            // SelectedTypeId at Guid.Empty and OK disabled.
            RefreshSelection();
         }
      }

      public void ThemeChanged(ITheme theme)
      {
         this.theme = theme;
         BackColor = theme.Control;
         listImporters.BackColor = theme.Window;
         listImporters.ForeColor = theme.ControlText;
         // Passing true repaints the child controls as well, so the list takes the new colours.
         Invalidate(true);
      }

      protected override void OnPaint(PaintEventArgs e)
      {
         base.OnPaint(e);
         MessageDialog.DrawButtonRowBackground(e.Graphics, this, theme);
      }

      private void RefreshSelection()
      {
         IFileImporter selected = listImporters.SelectedItem as IFileImporter;
         selectedTypeId = (selected != null) ? selected.Id : Guid.Empty;
         btnOk.Enabled = (selected != null);
      }

      private void listImporters_DrawItem(object sender, DrawItemEventArgs e)
      {
         e.DrawBackground();
         // An index outside the importers list, such as -1, gets only its background drawn.
         if (e.Index < 0 || e.Index >= importers.Count)
            return;
         IFileImporter importer = importers[e.Index];
         int left = e.Bounds.Left + 2;
         Image image = null;
         // An importer whose Image getter throws is drawn without an image instead of breaking the
         // paint.
         try
         {
            image = importer.Image;
         }
         catch (Exception)
         {
         }
         if (image != null)
         {
            // The 24x24 image is centred vertically; with 26-pixel rows it starts 1 pixel below
            // the top of the row.
            e.Graphics.DrawImage(image, left, e.Bounds.Top + (e.Bounds.Height - 24) / 2, 24, 24);
         }
         // The text starts 30 pixels after the image's left edge, 6 pixels past the image, whether
         // or not an image was drawn.
         left += 30;
         Rectangle text = new Rectangle(left, e.Bounds.Top, e.Bounds.Right - left, e.Bounds.Height);
         TextRenderer.DrawText(e.Graphics, importer.Name, e.Font, text, e.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
         e.DrawFocusRectangle();
      }

      private void btnOk_Click(object sender, EventArgs e)
      {
         DialogResult = DialogResult.OK;
         Close();
      }

      private void btnCancel_Click(object sender, EventArgs e)
      {
         // Clearing the id makes SelectedTypeId read Guid.Empty after a cancel by button or by
         // Escape.
         selectedTypeId = Guid.Empty;
         DialogResult = DialogResult.Cancel;
         Close();
      }
   }
}
