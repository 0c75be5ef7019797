/*
 * Turns CAN frames into rows of a virtual list view and decodes their signals with a native DBC
 * library reached through IDBCManager. ProcessRecData sorts incoming frames by channel and
 * direction. Sent frames are posted straight to the UI thread. Received frames go into the
 * RecMessage ring, which timer1 drains every 20 ms; each frame is posted for display and also
 * passed to DBC_OnReceive. On the UI thread, AddObjToListForSingleMsg decodes the frame with
 * DBC_Analyse and merges it into lstSource, and AddChilds attaches one row per signal. timer2
 * redraws the list every 300 ms when reshow is set, and clicking a row's icon expands or collapses
 * its signal rows.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using WeifenLuo.WinFormsUI.Docking;
using System.Threading;

namespace DBC
{
    public partial class DBC_Rec : DockContent
    {
        /// <summary>
        /// Ring of received frames. ProcessRecData writes at mRecHead and timer1_Tick reads at
        /// mRecTail. Both indices wrap to 0 once they pass 5000, so only slots 0 to 5000 are used,
        /// and the ring is empty when tail equals head.
        /// </summary>
        public DBC_Rec.TPCANMsg[] RecMessage = new TPCANMsg[10000];//接收缓冲区
        public UInt32 mRecTail = 0;//接收缓冲区尾
        public UInt32 mRecHead = 0;//接收缓冲区头
        /// <summary>
        /// ProcessRecData stores sent frames here at mSendHead and advances mSendHead and mSendTail
        /// together, with the same wrap at 5000 as the receive ring.
        /// </summary>
        public DBC_Rec.TPCANMsg[] SendMessage = new DBC_Rec.TPCANMsg[10000];//发送缓冲区
        public UInt32 mSendTail = 0;//发送缓冲区尾
        public UInt32 mSendHead = 0;//发送缓冲区头
        /// <summary>
        /// Holds device type, device index, channel and owner. The constructor copies it into
        /// unmanaged memory for DBC_SetSender, and OnSendFunc reads its ctx argument back as this
        /// structure.
        /// </summary>
        public IDBCManager.Ctx m_ctx;//DBC独立上下文结构
        /// <summary>
        /// Captured in the constructor. ProcessRecData and timer1_Tick Post frames through it so
        /// that AddObjToList and the lstSource updates run on the thread that created the form.
        /// </summary>
        public SynchronizationContext mainThreadSynContext;//UI线程

        /// <summary>
        /// 0xffffffff means no DBC handle. The constructor then shows a warning, and timer1_Tick
        /// skips DBC_OnReceive.
        /// </summary>
        public UInt32 m_hDBC = 0xffffffff;//DBC句柄
        IDBCManager.DevInfo m_devInfo;//当前设备信息
        private string _mGUI;
        public string mGUI = "zh";
        /// <summary>
        /// Backing store for the virtual listView1. It holds message rows, and the child rows of
        /// every expanded message sit directly after their parent. Once it holds more than 3000
        /// entries, the oldest entry is dropped before each new row is added.
        /// </summary>
        public List<CANMessage> lstSource = new List<CANMessage>();
        /// <summary>
        /// Number given to the next new message row. It rises by one per new row and is reset by
        /// Clear and by form load.
        /// </summary>
        public ulong mcnt = 0;
        public bool mUSBCANOpenDevice = false;

        Thread recv_thread_;
        /// <summary>
        /// Set by every change to lstSource or the selection. timer2_Tick clears it after resizing
        /// and redrawing the list, so bursts of frames cost at most one redraw per 300 ms.
        /// </summary>
        bool reshow = false;
        /// <summary>
        /// Static lock taken around the update or insertion of a row in AddObjToListForSingleMsg.
        /// </summary>
        private static object locker = new object();
        /// <summary>
        /// 总线DBC协议
        /// </summary>
        public byte DBC_Type = 0;//总线DBC协议
        /// <summary>
        /// Overwritten by OnSendFunc with the frame the DBC library asks to send; only the latest
        /// frame is kept.
        /// </summary>
        public IDBCManager.CAN_OBJ can_obj = new IDBCManager.CAN_OBJ();
        /// <summary>
        /// Dbc初始化
        /// </summary>
        public void mInit()
        {
            // Only "en" and "zh" rewrite the captions. Any other mGUI value leaves the designer
            // texts unchanged.
            _mGUI = mGUI;
            switch (mGUI)
            {
                case "en":
                    {
                        // Replacing the items clears the combo's selection, so DBC_Rec_Load calls
                        // this method before it sets SelectedIndex on both combos.
                        comboBox_ch.Items.Clear();
                        comboBox_ch.Items.AddRange(new object[] { "Ch 1", "CH 2" });
                        label4.Left = 2;
                        label4.Text = "Channel:";
                        button_DBCLoad.Text = "Load DBC";
                        button_DBCClear.Text = "Clear";
                        label1.Text = "Protocal:";
                        button_Save.Text = "Save";
                        checkBox_Stop.Text = "Pause";
                        comboBox_DBCType.Items.Clear();
                        comboBox_DBCType.Items.AddRange(new object[] { "J1939", "Naromal" });
                        columnHeader1.Text = "Index";
                        columnHeader2.Text = "Time";
                        columnHeader3.Text = "Name";
                        columnHeader4.Text = "ID(Hex)";
                        columnHeader5.Text = "PGN(Hex)";
                        columnHeader6.Text = "Source Address(Hex)";
                        columnHeader7.Text = "Type";
                        columnHeader8.Text = "Counter";
                        columnHeader9.Text = "Dir";
                        columnHeader10.Text = "Length";
                        columnHeader11.Text = "Data(Hex)";
                        return;
                    }
                case "zh":
                    {
                        comboBox_ch.Items.Clear();
                        comboBox_ch.Items.AddRange(new object[] { "通道1", "通道2" });
                        label4.Text = "通道:";
                        button_DBCLoad.Text = "加载DBC";
                        button_DBCClear.Text = "清空";
                        label1.Text = "DBC协议：";
                        button_Save.Text = "保存";
                        checkBox_Stop.Text = "暂停";
                        comboBox_DBCType.Items.Clear();
                        comboBox_DBCType.Items.AddRange(new object[] { "J1939", "普通" });
                        columnHeader1.Text = "序号";
                        columnHeader2.Text = "时间";
                        columnHeader3.Text = "消息名";
                        columnHeader4.Text = "帧ID(Hex)";
                        columnHeader5.Text = "PGN(Hex)";
                        columnHeader6.Text = "源&目标地址(Hex)";
                        columnHeader7.Text = "帧类型";
                        columnHeader8.Text = "计数";
                        columnHeader9.Text = "方向";
                        columnHeader10.Text = "长度";
                        columnHeader11.Text = "数据(Hex)";
                        return;
                    }
                default:
                    return;
            }
        }

        public DBC_Rec()
        {
            // Must run first, because m_ctx.owner below reads comboBox_ch. No channel is selected
            // yet at this point, so SelectedIndex is -1 and owner receives that value cast to
            // UInt32.
            InitializeComponent();
            // DBC_Init returns the handle that every later DBC_* call uses.
            m_hDBC = IDBCManager.Method.DBC_Init();//初始化DBC
            if (m_hDBC == 0xffffffff)
            {
                MessageBox.Show("Failed to generate DBC handle!", "Warming", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            m_ctx = new IDBCManager.Ctx();
            m_devInfo = new IDBCManager.DevInfo();
            m_devInfo.nDevType = 1;//设备类型
            m_devInfo.nDevIndex = 0;//设备ID
            m_devInfo.nChIndex = 0;//通道ID
            m_ctx.devinfo.nDevType = m_devInfo.nDevType;
            m_ctx.devinfo.nDevIndex = m_devInfo.nDevIndex;
            m_ctx.devinfo.nChIndex = m_devInfo.nChIndex;
            m_ctx.owner = (UInt32)(comboBox_ch.SelectedIndex);
            // StructureToPtr copies m_ctx into unmanaged memory here. Later changes to m_ctx, such
            // as a new channel choice, do not reach the pointer the library keeps.
            IntPtr ctxptr = Marshal.AllocHGlobal(Marshal.SizeOf(m_ctx));
            Marshal.StructureToPtr(m_ctx, ctxptr, false);

            //注册DBC回调函数
            IDBCManager.Method.onSend = new IDBCManager.Method.OnSend(OnSendFunc);
            // The delegate is stored in the static onSend field before registration, which keeps
            // it reachable while native code holds the callback pointer.
            IDBCManager.Method.DBC_SetSender(m_hDBC, IDBCManager.Method.onSend, ctxptr);
            // Only gives the UI context when the form is constructed on the UI thread, which the
            // Post calls in ProcessRecData and timer1_Tick depend on.
            mainThreadSynContext = SynchronizationContext.Current;
        }

        /// <summary>
        /// Callback the DBC library invokes to send a frame. It copies the can_frame at pObj into
        /// the can_obj field and always reports success with true.
        /// </summary>
        public bool OnSendFunc(IntPtr ctx, IntPtr pObj)//协议仿真总线发送回调函数
        {
            IDBCManager.Ctx dbc_ctx = (IDBCManager.Ctx)Marshal.PtrToStructure(ctx, typeof(IDBCManager.Ctx));
            IDBCManager.can_frame can_obj_d = (IDBCManager.can_frame)Marshal.PtrToStructure(pObj, typeof(IDBCManager.can_frame));
            can_obj.ID = can_obj_d.can_id;
            can_obj.DataLen = can_obj_d.can_dlc;
            // If IS_EFF and IS_RTR return just their flag bit, dividing by that bit's value gives
            // 0 or 1. For example, an IS_EFF result of 0x80000000 gives ExternFlag 1.
            can_obj.ExternFlag = (byte)(IDBCManager.Method.IS_EFF(can_obj_d.can_id) / 0x80000000);
            can_obj.RemoteFlag = (byte)(IDBCManager.Method.IS_RTR(can_obj_d.can_id) / 0x40000000);
            // Array.Resize makes data exactly 8 bytes, creating the array if it is null, before
            // can_dlc bytes are copied into it.
            Array.Resize(ref can_obj.data, 8);
            for (int i = 0; i < can_obj_d.can_dlc; i++)
            {
                can_obj.data[i] = can_obj_d.data[i];
            }
            return true;
        }
        /// <summary>
        /// 协议同步仿真过程数据显示
        /// </summary>
        /// <param name="state">数据缓冲区</param>
        public void OnSendOneFrame(object state)
        {
            // state is the can_frame boxed by ProcessRecData. Direction 0 makes the row's
            // direction read "发送".
            IDBCManager.can_frame can_obj = (IDBCManager.can_frame)state;
            AddObjToList(can_obj, 0);//数据加UI显示
        }


        /// <summary>
        /// The first call builds a header row (Num " 0") plus one row per signal, and later calls
        /// refresh value, value description and raw value. These objects are the ones childshow
        /// inserts into lstSource, so expanded rows update in place. A message whose signal count
        /// changed with a newly loaded DBC gets its rows built again, and an open row shows them.
        /// </summary>
        public void AddChilds(CANMessage tm, IDBCManager.DBCMessage msg)
        {
            if (tm.Childrens != null && tm.Childrens.Count != (int)msg.nSignalCount + 1)
            {
                // An open row has its old child rows in the Childrens.Count slots right after it
                // in lstSource. They are removed before the list is dropped, so no stale rows stay
                // visible.
                if (tm.mOpen == 1)
                    lstSource.RemoveRange(lstSource.IndexOf(tm) + 1, tm.Childrens.Count);
                tm.Childrens = null;
            }
            if (tm.Childrens == null)
            {
                tm.Childrens = new List<CANMessage>();
                // Header row for the signal columns. With an mGUI other than "zh" or "en", no case
                // matches and every field stays null.
                CANMessage tm1 = new CANMessage();
                switch (mGUI)
                {
                    case "zh":
                        {
                            tm1.Num = " 0";
                            tm1.Time = " 信号名";
                            tm1.Name = " 实际值";
                            tm1.ID = " 描述";
                            tm1.PGN = " 原始值(Hex)";
                            tm1.Address = " 最小值";
                            tm1.Type = " 最大值";
                            tm1.Cnt = " 转换比例";
                            tm1.Dir = " 转换偏移";
                            tm1.Len = " 起始位";
                            tm1.Data = " 位宽";
                            tm1.Note = " 注释";
                            break;
                        }
                    case "en":
                        {
                            tm1.Num = " 0";
                            tm1.Time = " Signal";
                            tm1.Name = " Actual value";
                            tm1.ID = " Describe";
                            tm1.PGN = " Original Value(Hex)";
                            tm1.Address = " Minimum";
                            tm1.Type = " Maximum";
                            tm1.Cnt = " Scale";
                            tm1.Dir = " Offset";
                            tm1.Len = " Start bit";
                            tm1.Data = " Width";
                            tm1.Note = " Notes";
                            break;
                        }
                }
                tm.Childrens.Add(tm1);
                Encoding chs = Encoding.GetEncoding("GB2312");
                // Signal rows reuse the message columns with other meanings, matching the header:
                // Time holds the signal name, Name holds the value and unit, ID the value
                // description, PGN the raw value, and so on. For example, a value of 12.5 with
                // unit "km/h" shows as " 12.5km/h".
                for (UInt64 i = 1; i <= msg.nSignalCount; i++)
                {
                    IDBCManager.DBCSignal signal = msg.vSignals[i - 1];
                    CANMessage tm2 = new CANMessage();
                    tm2.Num = " " + i.ToString();
                    tm2.Time = " " + chs.GetString(signal.strName);
                    tm2.Name = " " + signal.nValue.ToString("G16") + chs.GetString(signal.unit);
                    tm2.ID = " " + chs.GetString(signal.strValDesc);
                    // The raw value is shown in hex without a prefix, so 65534 shows as " FFFE".
                    tm2.PGN = " " + signal.nRawValue.ToString("X");
                    tm2.Address = " " + signal.nMin.ToString("G16");
                    tm2.Type = " " + signal.nMax.ToString("G16");
                    tm2.Cnt = " " + signal.nFactor.ToString("G16");
                    tm2.Dir = " " + signal.nOffset.ToString("G16");
                    tm2.Len = " " + signal.nStartBit.ToString("G16");
                    tm2.Data = " " + signal.nLen.ToString("G16");
                    tm2.Note = " " + chs.GetString(signal.strComment);
                    tm.Childrens.Add(tm2);
                }
                // When the message row is already expanded, the rebuilt rows are inserted right
                // after it so the open view shows them at once.
                if (tm.mOpen == 1)
                    lstSource.InsertRange(lstSource.IndexOf(tm) + 1, tm.Childrens);
            }
            else
            {
                Encoding chs = Encoding.GetEncoding("GB2312");
                // Index i maps to Childrens[i] because the header sits at 0.
                for (UInt64 i = 1; i <= msg.nSignalCount; i++)
                {
                    IDBCManager.DBCSignal signal = msg.vSignals[i - 1];
                    CANMessage tm2 = tm.Childrens[(int)i];
                    // Only value, description and raw value change from frame to frame. Name,
                    // limits, scale, offset, start bit, width and comment keep what was written
                    // when the rows were built.
                    tm2.Name = " " + signal.nValue.ToString("G16") + chs.GetString(signal.unit);
                    tm2.ID = " " + chs.GetString(signal.strValDesc);
                    tm2.PGN = " " + signal.nRawValue.ToString("X");
                }
            }
        }
        /// <summary>
        /// Splits a 29-bit ID into J1939 fields: P is bits 26 to 28, EDP bit 25, DP bit 24, PF bits
        /// 16 to 23, PS bits 8 to 15, and SA bits 0 to 7. The PGN and the address text then depend
        /// on whether PF is below 240.
        /// </summary>
        public IDBCManager.J1939 GetJ1939(UInt32 ID)//拆分J1939
        {
            IDBCManager.J1939 result = new IDBCManager.J1939();
            result.P = (byte)((ID & 0x1c000000) >> 26);
            result.EDP = (byte)((ID & 0x02000000) >> 25);
            result.DP = (byte)((ID & 0x01000000) >> 24);
            result.PF = (byte)((ID & 0x00ff0000) >> 16);
            result.PS = (byte)((ID & 0x0000ff00) >> 8);
            result.SA = (byte)(ID & 0x000000ff);
            // When PF is below 240, PS is a destination address and stays out of the PGN. For
            // example, 0x18EA21F9 gives PGN 0xEA00 and address "F9 21".
            if (result.PF < 240)
            {
                result.targrt = result.PS;
                result.PGN = (UInt32)(result.DP * 65536 + result.PF * 256);
                result.address = result.SA.ToString("X2") + " " + result.PS.ToString("X2");
            }
            else
            {
                // When PF is 240 or more, PS belongs to the PGN. For example, 0x18FEF100 gives P
                // 6, PGN 0xFEF1 and address "00 --".
                result.PGN = (UInt32)(result.DP * 65536 + result.PF * 256 + result.PS);
                result.address = result.SA.ToString("X2") + " --";
            }
            return result;
        }

        /// <summary>
        /// 总线收到数据显示
        /// </summary>
        /// <param name="state"></param>
        public void OnReceiveOneFrame(object state)
        {
            IDBCManager.can_frame can_obj = (IDBCManager.can_frame)state;
            AddObjToList(can_obj, 1);//数据加UI显示
        }

        /// <summary>
        /// DBC分析，填display数据
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="nDirection"></param>
        public void AddObjToList(IDBCManager.can_frame obj, byte nDirection)
        {
            AddObjToListForSingleMsg(obj, nDirection);
        }

        /// <summary>
        /// Decodes one frame against the loaded DBC and merges it into lstSource. A frame with the
        /// same ID, direction and frame type updates the existing row. Any other frame adds a new
        /// row, and matched DBC messages get signal child rows through AddChilds.
        /// </summary>
        public void AddObjToListForSingleMsg(IDBCManager.can_frame obj, byte nDirection)
        {
            IntPtr DBCPtr = IntPtr.Zero;
            IntPtr can_objptr = IntPtr.Zero;
            try
            {
                // While paused, the frame is dropped rather than queued. Both pointers stay
                // IntPtr.Zero for the finally block.
                if (!mstop)
                {
                    DBCPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(IDBCManager.DBCMessage)));
                    can_objptr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(IDBCManager.CAN_OBJ)));

                    IDBCManager.CAN_OBJ can_obj = new IDBCManager.CAN_OBJ();
                    can_obj.ID = obj.can_id;
                    can_obj.DataLen = obj.can_dlc;
                    // These flags come from bit 31 (extended) and bit 30 (remote) of can_id, the
                    // same bits ProcessRecData and timer1_Tick set.
                    can_obj.ExternFlag = (byte)(IDBCManager.Method.IS_EFF(obj.can_id) / 0x80000000);
                    can_obj.RemoteFlag = (byte)(IDBCManager.Method.IS_RTR(obj.can_id) / 0x40000000);
                    Array.Resize(ref can_obj.data, 8);
                    for (int i = 0; i < obj.can_dlc; i++)
                    {
                        can_obj.data[i] = obj.data[i];
                    }
                    // The frame type text is shown in the Type column and is also part of the key
                    // used to find an existing row.
                    string sType;
                    if (can_obj.ExternFlag == 1)
                    {
                        if (can_obj.RemoteFlag == 1)
                            sType = "扩展远程帧";
                        else
                            sType = "扩展数据帧";
                    }
                    else
                    {
                        if (can_obj.RemoteFlag == 1)
                            sType = "标准远程帧";
                        else
                            sType = "标准数据帧";
                    }
                    // Copies the frame into unmanaged memory, where DBC_Analyse reads it.
                    Marshal.StructureToPtr(can_obj, can_objptr, true);
                    bool DBCExists = false;
                    //dbc分析计算
                    IDBCManager.DBCMessage recmsg = (IDBCManager.DBCMessage)Marshal.PtrToStructure(DBCPtr, typeof(IDBCManager.DBCMessage));

                    // A true result means the ID was found in the loaded DBC and DBCPtr now holds
                    // its message description. On false, the row is named "-" and gets no signal
                    // rows.
                    if (IDBCManager.Method.DBC_Analyse(m_hDBC, can_objptr, DBCPtr))//测DBC分析函数
                    {
                        DBCExists = true;
                        recmsg = (IDBCManager.DBCMessage)Marshal.PtrToStructure(DBCPtr, typeof(IDBCManager.DBCMessage));
                        // data packs byte 0 into the low 8 bits, while rdata packs the bytes in
                        // reverse order. For example, bytes 01 02 00 00 00 00 00 00 give data
                        // 0x0201 and rdata 0x0102000000000000.
                        UInt64 data = 0;
                        UInt64 rdata = 0;
                        for (int i = 0; i < 8; i++)
                        {
                            data += (UInt64)(can_obj.data[i]) << (i * 8);
                            rdata += (UInt64)(can_obj.data[7 - i]) << (i * 8);
                        }
                        for (int i = 0; i < (Int64)(recmsg.nSignalCount); i++)
                        {
                            UInt64 temp = 0;

                            // Motorola signals are cut from rdata and Intel signals from data.
                            // Each is shifted right by nStartBit and masked to nLen bits. For
                            // example, nStartBit 8 and nLen 4 on data 0x0201 give raw value 2.
                            if (recmsg.vSignals[i].is_motorola == 1)
                                temp = (rdata >> (int)(recmsg.vSignals[i].nStartBit)) & ((UInt64)Math.Pow(2, recmsg.vSignals[i].nLen) - 1);
                            else
                                temp = (data >> (int)(recmsg.vSignals[i].nStartBit)) & ((UInt64)Math.Pow(2, recmsg.vSignals[i].nLen) - 1);
                            recmsg.vSignals[i].nRawValue = temp;
                            // The sign comes from a cast to a type of the signal's width, so a
                            // 16-bit raw value of 0xFFFE becomes -2 before offset and factor
                            // apply. Other widths extend their top bit (bit nLen - 1) as the sign.
                            if (recmsg.vSignals[i].is_signed > 0)//有符号
                            {
                                switch (recmsg.vSignals[i].nLen)
                                {
                                    case 16:
                                        recmsg.vSignals[i].nValue = recmsg.vSignals[i].nOffset + recmsg.vSignals[i].nFactor * (Int16)(temp);
                                        break;
                                    case 32:
                                        recmsg.vSignals[i].nValue = recmsg.vSignals[i].nOffset + recmsg.vSignals[i].nFactor * (Int32)(temp);
                                        break;
                                    case 64:
                                        recmsg.vSignals[i].nValue = recmsg.vSignals[i].nOffset + recmsg.vSignals[i].nFactor * (Int64)(temp);
                                        break;
                                    default:
                                        // A 12-bit raw value of 0x800 is shifted left by 52 to
                                        // 0x8000000000000000 and then arithmetically right by 52,
                                        // giving -2048 before factor and offset apply.
                                        recmsg.vSignals[i].nValue = recmsg.vSignals[i].nOffset + recmsg.vSignals[i].nFactor * ((Int64)(temp << (int)(64 - recmsg.vSignals[i].nLen)) >> (int)(64 - recmsg.vSignals[i].nLen));
                                        break;
                                }
                            }
                            else//无符号
                            {
                                // For example, raw 100 with factor 0.5 and offset -40 gives 10.
                                recmsg.vSignals[i].nValue = recmsg.vSignals[i].nOffset + recmsg.vSignals[i].nFactor * temp;
                            }
                        }
                    }
                    // Runs for every frame, but its result is only written to a new row when
                    // DBC_Type is 0.
                    IDBCManager.J1939 j1939 = GetJ1939(can_obj.ID);//拆分J1939
                    // A fresh CANMessage has a null Address, which later tells a new frame apart
                    // from one that matched an existing row. Every message row added below gets a
                    // non-null Address.
                    CANMessage tmpcan = new CANMessage();
                    if (this.lstSource.Count > 0)
                    {
                        // The first row whose ID text, direction text and frame type all match
                        // wins. Child rows never match, because their ID text starts with a space
                        // while the frame's ID is 8 bare hex digits such as "18FEF100".
                        foreach (CANMessage cm in this.lstSource)//检查是否重复，用ID拆分源地址，一方既发又收
                        {
                            if (cm.ID == ((can_obj.ID & 0x1FFFFFFF)).ToString("X8"))
                            {
                                if (cm.Dir == (nDirection == 1 ? "接收" : "发送") && cm.Type == sType)
                                {
                                    tmpcan = cm;
                                    break;
                                }
                            }
                        }
                    }
                    reshow = true;
                    lock (locker)
                    {
                        // A matched row gets a new time, a count one higher than its stored text,
                        // and data text rebuilt from the first can_dlc bytes.
                        if (tmpcan.Address != null)//load
                        {
                            tmpcan.Time = System.DateTime.Now.ToString("HH-mm-ss.fff");
                            tmpcan.Cnt = (UInt64.Parse(tmpcan.Cnt) + 1).ToString();
                            tmpcan.Data = "";
                            for (UInt64 i = 0; i < obj.can_dlc; i++)
                            {
                                tmpcan.Data += obj.data[i].ToString("X2") + " ";
                            }
                        }
                        else//添加
                        {
                            tmpcan = new CANMessage();
                            // Num shows mcnt as it was before the increment below, so rows number
                            // from 0 after a clear.
                            tmpcan.Num = mcnt.ToString();
                            tmpcan.Time = System.DateTime.Now.ToString("HH-mm-ss.fff");
                            if (DBCExists)
                            {
                                tmpcan.Name = new string(Encoding.ASCII.GetChars(recmsg.strName));//文字转换
                            }
                            else
                            {
                                tmpcan.Name = "-";
                            }
                            // Bits 29 to 31 are masked off before formatting, so a flagged can_id
                            // of 0x98FEF100 shows as "18FEF100" and matches the key used in the
                            // search above.
                            tmpcan.ID = ((obj.can_id) & 0x1FFFFFFF).ToString("X8");//16位
                            if (DBC_Type == 0)
                            {
                                tmpcan.PGN = j1939.PGN.ToString("X6");
                                tmpcan.Address = j1939.address;
                            }
                            else
                            {
                                tmpcan.PGN = "-";
                                tmpcan.Address = "-";
                            }

                            tmpcan.Type = sType;
                            tmpcan.Cnt = "1";
                            tmpcan.Len = obj.can_dlc.ToString();
                            tmpcan.Dir = (nDirection == 1 ? "接收" : "发送");

                            if (can_obj.RemoteFlag == 1)
                            {
                                // Remote frames carry no data bytes, so new remote rows show this
                                // text instead of hex.
                                tmpcan.Data = "Remote Request";
                            }
                            else
                            {
                                for (UInt64 i = 0; i < obj.can_dlc; i++)
                                {
                                    tmpcan.Data += obj.data[i].ToString("X2") + " ";
                                }
                            }
                            mcnt++;
                            // The cap also counts child rows, and entry 0 is removed whatever kind
                            // of row it is.
                            if (lstSource.Count > 3000)
                            {
                                lstSource.RemoveAt(0);
                            }
                            lstSource.Add(tmpcan);
                        }
                        // Runs for both new and updated rows, so signal rows always show the
                        // latest decoded values.
                        if (DBCExists)
                        {
                            this.AddChilds(tmpcan, recmsg);
                        }
                    }
                }
            }
            catch (ArgumentNullException e)
            {
                // Only ArgumentNullException is caught. Other exceptions leave the method after
                // the finally block frees both buffers.
                Console.WriteLine("Message: {0}", e.Message);
            }
            finally
            {
                // When paused, both pointers are still IntPtr.Zero, which FreeHGlobal ignores.
                Marshal.FreeHGlobal(DBCPtr);
                Marshal.FreeHGlobal(can_objptr);
            }
        }

        /// <summary>
        /// 加载DBC
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_DBCLoad_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "DBC Files(*.dbc)|*.dbc";
            dialog.RestoreDirectory = true;
            dialog.FilterIndex = 1;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                if (dialog.FileName.Length == 0)
                {
                    MessageBox.Show("Path is empty!", "Warming", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }

                IDBCManager.FileInfo fi = new IDBCManager.FileInfo();
                // The path bytes go into a 261-byte buffer that keeps a zero byte at its end, so a
                // longer encoded path is cut to 260 bytes and fails to load.
                fi.strFilePath = new byte[261];
                // The protocol choice travels with the file, so changing it later needs the reload
                // done in comboBox_DBCType_SelectedIndexChanged.
                fi.type = DBC_Type;
                fi.merge = 0;

                // The path is encoded as GBK here and as GB2312 in the reload path.
                Encoding chs = Encoding.GetEncoding("gbk");
                byte[] array = chs.GetBytes(dialog.FileName);
                for (int i = 0; i < array.Length && i < fi.strFilePath.Length - 1; i++)
                {
                    fi.strFilePath[i] = array[i];
                }
                IntPtr dbcptr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(IDBCManager.FileInfo)));
                Marshal.StructureToPtr(fi, dbcptr, true);

                // The unmanaged FileInfo is freed on both the failure and the success branch.
                if (!IDBCManager.Method.DBC_LoadFile(m_hDBC, dbcptr))
                {
                    Marshal.FreeHGlobal(dbcptr);
                    MessageBox.Show("Failed to load file!", "Warming", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                Marshal.FreeHGlobal(dbcptr);
                if (IDBCManager.Method.DBC_GetMessageCount(m_hDBC) == 0)
                {
                    MessageBox.Show("There is no message in the file!", "Warming", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                // TX_DBC is updated only when the file loads and holds at least one message. This
                // text is the path comboBox_DBCType_SelectedIndexChanged reloads.
                this.TX_DBC.Text = dialog.FileName;
            }
        }

        /// <summary>
        /// 数据显示清空
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_DBCClear_Click(object sender, EventArgs e)
        {
            lstSource.Clear();
            // The virtual list size is set at once rather than waiting for timer2, so the list
            // view is not asked for rows that were just removed.
            listView1.VirtualListSize = lstSource.Count;
            listView1.Invalidate();

            mcnt = 0;
        }

        /// <summary>
        /// Flipped on each CheckedChanged. It starts false, matching the unchecked button.
        /// </summary>
        public bool mstop = false;

        private void checkBox_Stop_CheckedChanged(object sender, EventArgs e)
        {
            mstop = !mstop;
        }

        private void splitContainer1_SizeChanged(object sender, EventArgs e)
        {
            // Holds the top panel at 63 pixels on every resize, replacing the designer's 69.
            splitContainer1.SplitterDistance = 63;
        }

        /// <summary>
        /// Steps through the loaded messages with DBC_GetFirstMessage and then DBC_GetNextMessage
        /// until it returns false, keeping only the latest in tmpMsg. msgCount is read but does not
        /// bound the loop.
        /// </summary>
        private void ReadAllMessage()//遍历读DBC数据
        {
            IDBCManager.DBCMessage tmpMsg = new IDBCManager.DBCMessage();

            UInt32 msgCount = IDBCManager.Method.DBC_GetMessageCount(m_hDBC);

            IntPtr tmpmsgptr = Marshal.AllocHGlobal(Marshal.SizeOf(tmpMsg));
            if (IDBCManager.Method.DBC_GetFirstMessage(m_hDBC, tmpmsgptr))
            {
                tmpMsg = (IDBCManager.DBCMessage)Marshal.PtrToStructure(tmpmsgptr, typeof(IDBCManager.DBCMessage));

                IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(new IDBCManager.DBCMessage()));
                while (IDBCManager.Method.DBC_GetNextMessage(m_hDBC, ptr))
                {
                    tmpMsg = (IDBCManager.DBCMessage)Marshal.PtrToStructure(ptr, typeof(IDBCManager.DBCMessage));

                }
            }
        }

        /// <summary>
        /// dbc协议类型重新加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBox_DBCType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Reloads the current file with the new protocol type. At form load, setting
            // SelectedIndex to 0 fires this handler and loads the default path.
            DBC_Type = (byte)comboBox_DBCType.SelectedIndex;
            if (TX_DBC.Text != "")
            {
                IDBCManager.FileInfo fi = new IDBCManager.FileInfo();
                fi.strFilePath = new byte[261];
                fi.type = DBC_Type;
                fi.merge = 0;

                Encoding chs = Encoding.GetEncoding("GB2312");
                byte[] array = chs.GetBytes(TX_DBC.Text);
                for (int i = 0; i < array.Length && i < fi.strFilePath.Length - 1; i++)
                {
                    fi.strFilePath[i] = array[i];
                }
                IntPtr dbcptr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(IDBCManager.FileInfo)));
                Marshal.StructureToPtr(fi, dbcptr, true);

                if (!IDBCManager.Method.DBC_LoadFile(m_hDBC, dbcptr))
                {
                    Marshal.FreeHGlobal(dbcptr);
                    MessageBox.Show("Failed to load file!", "Warming", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                Marshal.FreeHGlobal(dbcptr);
                if (IDBCManager.Method.DBC_GetMessageCount(m_hDBC) == 0)
                {
                    MessageBox.Show("There is no message in the file!", "Warming", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
            }
        }

        /// <summary>
        /// 主界面重新加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DBC_Rec_Load(object sender, EventArgs e)
        {
            // mInit clears both combo lists, so it must run before the SelectedIndex assignments
            // below.
            mInit();
            mUSBCANOpenDevice = true;
            mcnt = 0;
            byte[] cc = new byte[1];
            // wj is the one-character string from ASCII byte 0x5c, placed between the startup
            // folder and the file name.
            cc[0] = Convert.ToByte(Convert.ToInt32("5c", 16));
            string wj = Convert.ToString(Encoding.ASCII.GetString(cc));

            button_Save.Visible = false;
            // The default file is loaded only through the comboBox_DBCType change on the next
            // line.
            TX_DBC.Text = Application.StartupPath + wj + "j1939.dbc";
            comboBox_DBCType.SelectedIndex = 0;
            this.Size = new System.Drawing.Size(944, 497);
            // Sets the combo from enChannel, and its change handler writes the same value back
            // into enChannel.
            comboBox_ch.SelectedIndex = this.enChannel;
        }

        /// <summary>
        /// Entry point for frames from outside this form. Frames for other channels are ignored.
        /// Sent frames are converted and posted to the UI thread at once, while received frames are
        /// only queued for timer1_Tick.
        /// </summary>
        public void ProcessRecData(DBC_Rec.TPCANMsg Msg, bool dir, byte ch)
        {
            if (ch != this.enChannel)//指定通道
            {
                return;
            }
            if (dir == false)//发送
            {
                SendMessage[mSendHead] = Msg;
                mSendHead++;
                if (mSendHead > 5000) {
                    mSendHead = 0;
                }
                mSendTail++;
                if (mSendTail > 5000) {
                    mSendTail = 0;
                }
                IDBCManager.can_frame can_obj1 = new IDBCManager.can_frame();
                // Msg.ID at or above 0x20000000 adds the 0x80000000 flag, and Len at or above 16
                // adds the 0x40000000 flag with a length 16 lower. For example, ID 0x38FEF100 with
                // Len 8 becomes can_id 0x98FEF100 with can_dlc 8.
                can_obj1.can_id = Msg.ID & 0x1FFFFFFF;
                can_obj1.can_dlc = Msg.Len;
                if (Msg.ID >= 0x20000000)
                {
                    can_obj1.can_id += 0x80000000;
                }
                if (Msg.Len >= 16)
                {
                    can_obj1.can_id += 0x40000000;
                    can_obj1.can_dlc = (byte)(Msg.Len - 16);
                }
                else{
                    can_obj1.can_dlc = Msg.Len;
                }
                Array.Resize(ref can_obj1.data, 8);
                for (int i = 0; i < can_obj1.can_dlc; i++)
                {
                    can_obj1.data[i] = Msg.data[i];
                }
                mainThreadSynContext.Post(this.OnSendOneFrame, can_obj1);//仿真显示
            }else{
                // Only the head moves here. timer1_Tick owns the tail and catches up on its next
                // tick.
                RecMessage[mRecHead] = Msg;
                mRecHead++;
                if (mRecHead > 5000)
                {
                    mRecHead = 0;
                }
            }
        }

        /// <summary>
        /// 数据读取
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            // Drains every queued frame on each 20 ms tick, stopping when the tail reaches the
            // head.
            while (mRecTail != mRecHead)
            {
                IDBCManager.ZCAN_Receive_Data data = new IDBCManager.ZCAN_Receive_Data();
                // rec_data is a struct copy, so the MSGTYPE changes below do not alter the frame
                // stored in the ring.
                DBC_Rec.TPCANMsg rec_data = RecMessage[mRecTail];
                if (rec_data.Len >= 16)//判断是否为CANFD
                {
                    data.frame.can_dlc = (byte)(rec_data.Len - 16);
                    rec_data.MSGTYPE = 1;
                }
                else
                {
                    data.frame.can_dlc = rec_data.Len;
                }
                if (rec_data.ID >= 0x20000000)//是否是扩展帧
                {
                    rec_data.MSGTYPE = (byte)(rec_data.MSGTYPE + 2);
                }
                // Starting from the MSGTYPE stored with the frame, value 1 adds 0x40000000, 2 adds
                // 0x80000000 and 3 adds 0xC0000000. For example, ID 0x38FEF100 with Len 8 and
                // MSGTYPE 0 gets MSGTYPE 2 and can_id 0x98FEF100.
                data.frame.can_id = (rec_data.ID & 0X1FFFFFFF) + (UInt32)(0x40000000) * rec_data.MSGTYPE;//类型调整
                Array.Resize(ref data.frame.data, 8);
                for (int i = 0; i < data.frame.can_dlc; i++)
                {
                    data.frame.data[i] = rec_data.data[i];
                }
                mainThreadSynContext.Post(this.OnReceiveOneFrame, data.frame);

                // Besides the display, each received frame is passed to the DBC library whenever a
                // handle exists.
                if (m_hDBC != 0xffffffff)
                {
                    IntPtr DBCPtr = Marshal.AllocHGlobal(Marshal.SizeOf(data.frame));
                    Marshal.StructureToPtr(data.frame, DBCPtr, true);
                    IDBCManager.Method.DBC_OnReceive(m_hDBC, DBCPtr);//DBC接收函数
                    Marshal.FreeHGlobal(DBCPtr);
                }
                // The tail advances only after the slot has been copied, so ProcessRecData sees
                // the slot as taken until then.
                mRecTail++;//搬运完后增加尾部指针
                if (mRecTail > 5000)
                {
                    mRecTail = 0;
                }
            }
        }
        /// <summary>
        /// Channel index ProcessRecData accepts. It defaults to 0 and follows comboBox_ch.
        /// </summary>
        public byte enChannel = 0;
        private void comboBox_ch_SelectedIndexChanged(object sender, EventArgs e)
        {
            enChannel = (byte)comboBox_ch.SelectedIndex;
        }

        /// <summary>
        /// Resizes and redraws the list at most once per 300 ms interval, and only after something
        /// has changed.
        /// </summary>
        private void timer2_Tick(object sender, EventArgs e)//显示
        {
            if(reshow == true)
            {
                reshow = false;
                listView1.VirtualListSize = lstSource.Count;
                listView1.Invalidate();
            }
        }
        /// <summary>
        /// Builds a row on demand from lstSource. An index past the end returns the last entry,
        /// because the list can shrink between a size update and retrieval. An empty list yields a
        /// blank row.
        /// </summary>
        private void listView1_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            CANMessage item = new CANMessage();
            if (lstSource.Count > 0)
            {
                if (e.ItemIndex >= lstSource.Count)
                {
                    item = lstSource[lstSource.Count - 1];
                }
                else
                {
                    item = lstSource[e.ItemIndex];
                }
            }
            if (item != null)
            {
                e.Item = new ListViewItem();
                if (item.Childrens != null)
                {
                    // Only message rows with signal rows get an icon. mOpen selects image 0
                    // (caret-right) when collapsed and image 1 (caret-down) when expanded.
                    e.Item.ImageIndex = item.mOpen;
                }
                e.Item.SubItems[0].Text = item.Num;
                e.Item.SubItems.Add(item.Time);
                e.Item.SubItems.Add(item.Name);
                e.Item.SubItems.Add(item.ID);
                e.Item.SubItems.Add(item.PGN);
                e.Item.SubItems.Add(item.Address);
                e.Item.SubItems.Add(item.Type);
                e.Item.SubItems.Add(item.Cnt);
                // Len is added before Dir because the designer adds columnHeader10 before
                // columnHeader9 to the column list.
                e.Item.SubItems.Add(item.Len);
                e.Item.SubItems.Add(item.Dir);
                e.Item.SubItems.Add(item.Data);
                e.Item.SubItems.Add(item.Note);

            }
        }
        /// <summary>
        /// Removes Childrens.Count entries at select + 1, which are the expanded signal rows right
        /// after the selected message.
        /// </summary>
        private void childhide()
        {
            lstSource[select].mOpen = 0;
            for (int i = 0; i <= lstSource[select].Childrens.Count - 1; i++)
            {
                lstSource.RemoveAt(select + 1);
            }
            reshow = true;
        }
        private void childshow()
        {
            lstSource[select].mOpen = 1;
            // Inserting at select + 1 from the last child to the first leaves the header row first
            // and the signals in order.
            for (int i = lstSource[select].Childrens.Count - 1; i >= 0; i--)
            {
                CANMessage tm = lstSource[select].Childrens[i];
                lstSource.Insert(select + 1, tm);
            }
            reshow = true;
        }
        /// <summary>
        /// Index of the selected row, or -1 before any selection. ItemSelectionChanged keeps it
        /// current.
        /// </summary>
        int select = -1;
        private void listView1_MouseClick(object sender, MouseEventArgs e)
        {
            // Only a click within 15 pixels of the left edge, where the icon is drawn, on a
            // selected row that has signal rows, toggles it. The icon shown, taken from mOpen,
            // decides whether to hide or show.
            if (e.X < 15 && select >= 0 && select < lstSource.Count && lstSource[select].Childrens != null)
            {
                if (listView1.Items[select].ImageIndex == 1)
                {
                    this.childhide();
                }
                else
                {
                    this.childshow();
                }
            }
            reshow = true;
        }
        private void listView1_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            // Also records the index from deselection events, so select is the last row whose
            // selection changed.
            select = e.ItemIndex;
            reshow = true;
        }

        private void splitContainer1_Panel1_Paint(object sender, PaintEventArgs e)
        {

        }

        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// button_Save is hidden in DBC_Rec_Load.
        /// </summary>
        private void button_Save_Click(object sender, EventArgs e)
        {
            
        }

    }
}
