using System;
using System.Runtime.InteropServices;

namespace DBC
{
    partial class DBC_Rec
    {
        public struct TPCANMsg
        {
            public UInt32 ID;
            public byte Len;
            public byte MSGTYPE;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] data;
            public UInt64 Timestamp;
            public bool isCANFD;
            public byte CANORcanfdType;
        };
        public class CANMessage
        {
            string num;
            string time;
            string name;
            string id;
            string pgn;
            string address;
            string type;
            string cnt;
            string dir;
            string len;
            string data;
            string note;
            int mopen;
            System.Collections.Generic.List<DBC.DBC_Rec.CANMessage> childrens;
            public string Num
            {
                set { num = value; }
                get { return num; }
            }
            public string Time
            {
                set { time = value; }
                get { return time; }
            }
            public string Name
            {
                set { name = value; }
                get { return name; }
            }
            public string ID
            {
                set { id = value; }
                get { return id; }
            }
            public string PGN
            {
                set { pgn = value; }
                get { return pgn; }
            }
            public string Address
            {
                set { address = value; }
                get { return address; }
            }
            public string Type
            {
                set { type = value; }
                get { return type; }
            }
            public string Cnt
            {
                set { cnt = value; }
                get { return cnt; }
            }
            public string Dir
            {
                set { dir = value; }
                get { return dir; }
            }
            public string Len
            {
                set { len = value; }
                get { return len; }
            }
            public string Data
            {
                set { data = value; }
                get { return data; }
            }
            public string Note
            {
                set { note = value; }
                get { return note; }
            }
            public int mOpen
            {
                set { mopen = value; }
                get { return mopen; }
            }
            public System.Collections.Generic.List<DBC.DBC_Rec.CANMessage> Childrens
            {
                set { childrens = value; }
                get { return childrens; }
            }
        }
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DBC_Rec));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.label4 = new System.Windows.Forms.Label();
            this.comboBox_ch = new System.Windows.Forms.ComboBox();
            this.button_DBCLoad = new System.Windows.Forms.Button();
            this.button_DBCClear = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.button_Save = new System.Windows.Forms.Button();
            this.checkBox_Stop = new System.Windows.Forms.CheckBox();
            this.TX_DBC = new System.Windows.Forms.TextBox();
            this.comboBox_DBCType = new System.Windows.Forms.ComboBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.listView1 = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader8 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader10 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader9 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader11 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader12 = new System.Windows.Forms.ColumnHeader();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.timer2 = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.IsSplitterFixed = true;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.label4);
            this.splitContainer1.Panel1.Controls.Add(this.comboBox_ch);
            this.splitContainer1.Panel1.Controls.Add(this.button_DBCLoad);
            this.splitContainer1.Panel1.Controls.Add(this.button_DBCClear);
            this.splitContainer1.Panel1.Controls.Add(this.label1);
            this.splitContainer1.Panel1.Controls.Add(this.button_Save);
            this.splitContainer1.Panel1.Controls.Add(this.checkBox_Stop);
            this.splitContainer1.Panel1.Controls.Add(this.TX_DBC);
            this.splitContainer1.Panel1.Controls.Add(this.comboBox_DBCType);
            this.splitContainer1.Panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.splitContainer1_Panel1_Paint);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.panel1);
            this.splitContainer1.Size = new System.Drawing.Size(928, 459);
            this.splitContainer1.SplitterDistance = 69;
            this.splitContainer1.TabIndex = 16;
            this.splitContainer1.SizeChanged += new System.EventHandler(this.splitContainer1_SizeChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(15, 15);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(35, 12);
            this.label4.TabIndex = 19;
            this.label4.Text = "通道:";
            // 
            // comboBox_ch
            // 
            this.comboBox_ch.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_ch.FormattingEnabled = true;
            this.comboBox_ch.Items.AddRange(new object[] {
            "通道1",
            "通道2"});
            this.comboBox_ch.Location = new System.Drawing.Point(56, 12);
            this.comboBox_ch.Name = "comboBox_ch";
            this.comboBox_ch.Size = new System.Drawing.Size(80, 20);
            this.comboBox_ch.TabIndex = 18;
            this.comboBox_ch.SelectedIndexChanged += new System.EventHandler(this.comboBox_ch_SelectedIndexChanged);
            // 
            // button_DBCLoad
            // 
            this.button_DBCLoad.Location = new System.Drawing.Point(17, 38);
            this.button_DBCLoad.Name = "button_DBCLoad";
            this.button_DBCLoad.Size = new System.Drawing.Size(75, 23);
            this.button_DBCLoad.TabIndex = 0;
            this.button_DBCLoad.Text = "加载DBC";
            this.button_DBCLoad.UseVisualStyleBackColor = true;
            this.button_DBCLoad.Click += new System.EventHandler(this.button_DBCLoad_Click);
            // 
            // button_DBCClear
            // 
            this.button_DBCClear.Location = new System.Drawing.Point(334, 9);
            this.button_DBCClear.Name = "button_DBCClear";
            this.button_DBCClear.Size = new System.Drawing.Size(52, 23);
            this.button_DBCClear.TabIndex = 4;
            this.button_DBCClear.Text = "清空";
            this.button_DBCClear.UseVisualStyleBackColor = true;
            this.button_DBCClear.Click += new System.EventHandler(this.button_DBCClear_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(142, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(59, 12);
            this.label1.TabIndex = 1;
            this.label1.Text = "DBC协议：";
            // 
            // button_Save
            // 
            this.button_Save.Location = new System.Drawing.Point(771, 12);
            this.button_Save.Name = "button_Save";
            this.button_Save.Size = new System.Drawing.Size(38, 23);
            this.button_Save.TabIndex = 6;
            this.button_Save.Text = "保存";
            this.button_Save.UseVisualStyleBackColor = true;
            this.button_Save.Click += new System.EventHandler(this.button_Save_Click);
            // 
            // checkBox_Stop
            // 
            this.checkBox_Stop.Appearance = System.Windows.Forms.Appearance.Button;
            this.checkBox_Stop.AutoSize = true;
            this.checkBox_Stop.Location = new System.Drawing.Point(392, 9);
            this.checkBox_Stop.Name = "checkBox_Stop";
            this.checkBox_Stop.Size = new System.Drawing.Size(39, 22);
            this.checkBox_Stop.TabIndex = 12;
            this.checkBox_Stop.Text = "暂停";
            this.checkBox_Stop.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.checkBox_Stop.UseVisualStyleBackColor = true;
            this.checkBox_Stop.CheckedChanged += new System.EventHandler(this.checkBox_Stop_CheckedChanged);
            // 
            // TX_DBC
            // 
            this.TX_DBC.Location = new System.Drawing.Point(98, 40);
            this.TX_DBC.Name = "TX_DBC";
            this.TX_DBC.ReadOnly = true;
            this.TX_DBC.Size = new System.Drawing.Size(552, 21);
            this.TX_DBC.TabIndex = 3;
            // 
            // comboBox_DBCType
            // 
            this.comboBox_DBCType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_DBCType.FormattingEnabled = true;
            this.comboBox_DBCType.Items.AddRange(new object[] {
            "J1939",
            "普通"});
            this.comboBox_DBCType.Location = new System.Drawing.Point(207, 12);
            this.comboBox_DBCType.Name = "comboBox_DBCType";
            this.comboBox_DBCType.Size = new System.Drawing.Size(121, 20);
            this.comboBox_DBCType.TabIndex = 2;
            this.comboBox_DBCType.SelectedIndexChanged += new System.EventHandler(this.comboBox_DBCType_SelectedIndexChanged);
            // 
            // panel1
            // 
            this.panel1.AutoScroll = true;
            this.panel1.Controls.Add(this.listView1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(928, 386);
            this.panel1.TabIndex = 15;
            // 
            // listView1
            // 
            this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4,
            this.columnHeader5,
            this.columnHeader6,
            this.columnHeader7,
            this.columnHeader8,
            this.columnHeader10,
            this.columnHeader9,
            this.columnHeader11,
            this.columnHeader12});
            this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView1.FullRowSelect = true;
            this.listView1.GridLines = true;
            this.listView1.Location = new System.Drawing.Point(0, 0);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(928, 386);
            this.listView1.SmallImageList = this.imageList1;
            this.listView1.TabIndex = 0;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            this.listView1.VirtualMode = true;
            this.listView1.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.listView1_ItemSelectionChanged);
            this.listView1.RetrieveVirtualItem += new System.Windows.Forms.RetrieveVirtualItemEventHandler(this.listView1_RetrieveVirtualItem);
            this.listView1.SelectedIndexChanged += new System.EventHandler(this.listView1_SelectedIndexChanged);
            this.listView1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.listView1_MouseClick);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "序号";
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "时间";
            this.columnHeader2.Width = 150;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "消息名";
            this.columnHeader3.Width = 150;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "帧ID(Hex)";
            this.columnHeader4.Width = 80;
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "PGN(Hex)";
            this.columnHeader5.Width = 80;
            // 
            // columnHeader6
            // 
            this.columnHeader6.Text = "源&目标地址(Hex)";
            this.columnHeader6.Width = 120;
            // 
            // columnHeader7
            // 
            this.columnHeader7.Text = "帧类型";
            this.columnHeader7.Width = 100;
            // 
            // columnHeader8
            // 
            this.columnHeader8.Text = "计数";
            // 
            // columnHeader10
            // 
            this.columnHeader10.Text = "长度";
            // 
            // columnHeader9
            // 
            this.columnHeader9.Text = "方向";
            // 
            // columnHeader11
            // 
            this.columnHeader11.Text = "数据(Hex)";
            this.columnHeader11.Width = 200;
            // 
            // columnHeader12
            // 
            this.columnHeader12.Text = "Note";
            this.columnHeader12.Width = 1000;
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "caret-right.png");
            this.imageList1.Images.SetKeyName(1, "caret-down.png");
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 20;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // timer2
            // 
            this.timer2.Enabled = true;
            this.timer2.Interval = 300;
            this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
            // 
            // DBC_Rec
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(928, 459);
            this.Controls.Add(this.splitContainer1);
            this.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.Name = "DBC_Rec";
            this.Text = "DBC Rec";
            this.Load += new System.EventHandler(this.DBC_Rec_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Button button_DBCLoad;
        private System.Windows.Forms.Button button_DBCClear;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button button_Save;
        private System.Windows.Forms.CheckBox checkBox_Stop;
        private System.Windows.Forms.TextBox TX_DBC;
        private System.Windows.Forms.ComboBox comboBox_DBCType;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox comboBox_ch;
        private System.Windows.Forms.Timer timer2;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.ColumnHeader columnHeader5;
        private System.Windows.Forms.ColumnHeader columnHeader6;
        private System.Windows.Forms.ColumnHeader columnHeader7;
        private System.Windows.Forms.ColumnHeader columnHeader8;
        private System.Windows.Forms.ColumnHeader columnHeader9;
        private System.Windows.Forms.ColumnHeader columnHeader10;
        private System.Windows.Forms.ColumnHeader columnHeader11;
        private System.Windows.Forms.ColumnHeader columnHeader12;
        private System.Windows.Forms.ImageList imageList1;
    }
}
