/*
 * Receives login commands and the action manager once setup finishes.
 */
namespace client_main_interface{
	public interface ILoginManager
	{
	    void OnInitFinished(ILoginActionManager actionManager);
	    void OnRecieveCommand(LoginActionType type,params object[] args);
	}
}
