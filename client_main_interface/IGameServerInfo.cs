/*
 * Read-only description of one game server entry.
 */
namespace client_main_interface{
	public interface IGameServerInfo{

		string IP {get;}
		int Port {get;}
		string Name {get;}
		int ServerNum {get;}
		int openTime {get;}
		int State { get; }
	}
}
