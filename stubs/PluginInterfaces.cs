// Stand-in for the plug-in interfaces of the host application's own library (not to be had
// here): the panel manager creates a plug-in, hands it its main window and calls PerformAct.
namespace CyreZo
{
	/// <summary>Implemented by the host's main window, which plug-ins use as their owner.</summary>
	public interface IGUIPluginController
	{
	}

	public class GUIPluginMenus
	{
	}

	public interface IGUIPlugin
	{
		bool IsActSupported(int actCode);
		object[] PerformAct(int actCode, object[] arguments);
		void SetControllerRef(IGUIPluginController refToController);
		void UnloadMenus();
		GUIPluginMenus LoadMenus();
	}

	public interface IGUIPluginExtension
	{
		object[] PerformAct(int actCode, object[] arguments, out string flag);
	}
}
