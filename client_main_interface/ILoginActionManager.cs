namespace client_main_interface{
	/// <summary>
	/// The explicit values are used as command ids; keep them stable when adding new ones.
	/// </summary>
	public enum LoginActionType
	{
	    /// <summary>
	    /// 连接服务器结束
	    /// </summary>
	    LOGIN_SERVER_CONNECTION_COMPLETE=1, 
		/// <summary>
		/// 请求登陆
		/// </summary>
	    REQUEST_LOGIN=2,
		/// <summary>
		/// 请求服务器列表信息
		/// </summary>
	    REQUEST_SERVER_LIST=3,
	    /// <summary>
	    /// 请求进入游戏
	    /// </summary>
	    REQUEST_GAME=4,

        /// <summary>
        /// 执行SDK初始化
        /// </summary>
        SDK_INIT = 5,

        /// <summary>
        /// 执行SDK登陆
        /// </summary>
        SDK_LOGIN =6,

	}

	public interface ILoginActionManager
	{
	    /// <summary>
	    /// Arguments are untyped, so each command type and its handler must agree on count and
	    /// order.
	    /// </summary>
	    void SendCommand(LoginActionType type,params object[] args);
	}
}
