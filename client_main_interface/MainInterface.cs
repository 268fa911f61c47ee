/*
 * Contract for the main game module. Setters inject the scene object, the announcement object,
 * login, performance and warning-box collaborators. One platform-specific Initialize overload
 * receives a logger and root transform; the Android variant can also receive preloaded assemblies,
 * and the editor variant receives a loader without bundles. After that, Update takes the frame
 * delta time and Dispose ends it.
 */
using UnityEngine;
using System.Reflection;

using client_unity_utils;
using client_utils;
using client_main_interface.client_load_manager;



namespace client_main_interface{
    public interface MainInterface{

    	void SetGameObject(GameObject node);
    	void SetAnnouncementGameObject(GameObject obj);
		void SetLoginManager(ILoginManager manager);
		void SetPerformanceStat(IPerformanceStat stat);
	    void SetWarningBoxManager(IWarningBoxManager manager);
        void InitializeForAndroid(ILoggerExt baseLogger,Assembly client_dataParser,Assembly client_load_manager,Assembly battle_data_init_module,Assembly client_network,Assembly framework_combat,Transform root);
        void InitializeForAndroid(ILoggerExt baseLogger,Transform root);
        void InitializeForIos(ILoggerExt baseLogger,Transform root);
        void InitializeForEditor(ILoggerExt baseLogger,IResourceAsyncLoaderWithoutBundle loaderInEditor,Transform root);
        void Update(float deltaTime);
        void Dispose();
    }

}
