namespace Nornenia.Plugins.Controls
{
    partial class PluginExplorer
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.dataGridViewPlugins = new System.Windows.Forms.DataGridView();
            this.columnID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnVersion = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnExecuteInAppDomain = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.columnActive = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewPlugins)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridViewPlugins
            // 
            this.dataGridViewPlugins.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewPlugins.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.columnID,
            this.columnName,
            this.columnVersion,
            this.columnExecuteInAppDomain,
            this.columnActive});
            this.dataGridViewPlugins.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridViewPlugins.Location = new System.Drawing.Point(0, 0);
            this.dataGridViewPlugins.MultiSelect = false;
            this.dataGridViewPlugins.Name = "dataGridViewPlugins";
            this.dataGridViewPlugins.RowHeadersWidth = 22;
            this.dataGridViewPlugins.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewPlugins.Size = new System.Drawing.Size(550, 210);
            this.dataGridViewPlugins.TabIndex = 0;
            this.dataGridViewPlugins.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.OnDataGridViewPlugins_CellValidating);
            this.dataGridViewPlugins.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.OnDataGridViewPlugins_CellValueChanged);
            this.dataGridViewPlugins.SelectionChanged += new System.EventHandler(this.OnDataGridViewPlugins_SelectionChanged);
            this.dataGridViewPlugins.UserDeletingRow += new System.Windows.Forms.DataGridViewRowCancelEventHandler(this.OnDataGridViewPlugins_UserDeletingRow);
            // 
            // columnID
            // 
            this.columnID.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.columnID.HeaderText = "ID";
            this.columnID.Name = "columnID";
            this.columnID.ReadOnly = true;
            this.columnID.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.columnID.Width = 41;
            // 
            // columnName
            // 
            this.columnName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.columnName.HeaderText = "Name";
            this.columnName.MaxInputLength = 100;
            this.columnName.Name = "columnName";
            // 
            // columnVersion
            // 
            this.columnVersion.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.columnVersion.HeaderText = "Version";
            this.columnVersion.Name = "columnVersion";
            this.columnVersion.ReadOnly = true;
            this.columnVersion.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.columnVersion.Width = 67;
            // 
            // columnExecuteInAppDomain
            // 
            this.columnExecuteInAppDomain.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.columnExecuteInAppDomain.FalseValue = "False";
            this.columnExecuteInAppDomain.HeaderText = "Execute in new AppDomain";
            this.columnExecuteInAppDomain.Name = "columnExecuteInAppDomain";
            this.columnExecuteInAppDomain.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.columnExecuteInAppDomain.TrueValue = "True";
            this.columnExecuteInAppDomain.Width = 71;
            // 
            // columnActive
            // 
            this.columnActive.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.columnActive.FalseValue = "False";
            this.columnActive.HeaderText = "Active";
            this.columnActive.Name = "columnActive";
            this.columnActive.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.columnActive.TrueValue = "True";
            this.columnActive.Width = 43;
            // 
            // PluginsExplorer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dataGridViewPlugins);
            this.Name = "PluginsExplorer";
            this.Size = new System.Drawing.Size(550, 210);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewPlugins)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.DataGridView dataGridViewPlugins;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnID;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnName;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnVersion;
        private System.Windows.Forms.DataGridViewCheckBoxColumn columnExecuteInAppDomain;
        private System.Windows.Forms.DataGridViewCheckBoxColumn columnActive;
    }
}
