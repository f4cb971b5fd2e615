namespace JczLaser
{
    /// <summary>
    /// 激光卡基类：启动内核，创建实体管理器并取得各卡
    /// </summary>
    public class LaserBase
    {
        /// <summary>
        /// 实体管理器
        /// </summary>
        protected int m_idEM;

        /// <summary>
        /// 已连接各卡的ID
        /// </summary>
        protected int[] m_idMarkerList;

        /// <summary>
        /// 已连接卡数
        /// </summary>
        protected int m_nCardCount;

        /// <summary>
        /// 最近一次内核调用的结果
        /// </summary>
        protected EzdKernel.E3_ERR m_nErr;

        /// <summary>
        /// 各卡的飞行方向，由调用方设置
        /// </summary>
        public bool[] m_bFlyDirIsRightToLeft = new bool[2];

        /// <summary>
        /// 各卡是否正在工作
        /// </summary>
        public bool[] LaserWorking = new bool[2];

        /// <summary>
        /// 各卡的停止标志
        /// </summary>
        protected bool[] m_bUserStop = new bool[2];

        /// <summary>
        /// 各卡的停止标志，与m_bUserStop为同一数组，由调用方设置
        /// </summary>
        public bool[] UserStop
        {
            get { return m_bUserStop; }
        }

        /// <summary>
        /// 启动内核，创建实体管理器并取得各卡
        /// </summary>
        public LaserBase()
        {
            m_nErr = EzdKernel.E3_Initialize();
            m_nErr = EzdKernel.E3_CreateEntMgr(out m_idEM);
            m_nErr = EzdKernel.E3_GetMarkerList(out m_idMarkerList);
            m_nCardCount = m_idMarkerList.Length;
        }

        /// <summary>
        /// 清除实体管理器中该层的实体
        /// </summary>
        protected void DeleteCurLayerEnt(int nLayer)
        {
            m_nErr = EzdKernel.E3_DeleteLayerEnt(m_idEM, nLayer);
        }

        /// <summary>
        /// 刷新实体管理器
        /// </summary>
        protected void UpdateLayer()
        {
            m_nErr = EzdKernel.E3_UpdateEntMgr(m_idEM);
        }
    }
}
