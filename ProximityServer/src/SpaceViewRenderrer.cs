/*
 * Draws one frame of the 3D view: reference axes sized to the zoom, then the current space, then
 * every loaded module, then red points marking the selected input node. All drawing sits between
 * PushMatrix and PopMatrix. Setting Space to null skips the space but still draws the axes and
 * modules.
 */
using System.Drawing;
using System.Drawing.Imaging;

using ProximityToolkit;
using ProximityToolkit.Presence;
using ProximityToolkit.Visualization;

using ProximityToolkit.Module;

using ProximityServer.Controls;

namespace ProximityServer
{
	public class SpaceViewRenderrer : ViewRenderMediator
	{
		private ModuleManager modulemanager;
		private ProximitySpace space;

		public SpaceViewRenderrer(ModuleManager modulemanager,ProximitySpace space)
		{
			this.modulemanager = modulemanager;
			this.space = space;
		}

		public ProximitySpace Space
		{
			get{return space;}
			set{space=value;}
		}
		#region Drawing

		protected override void OnRender() 
		{
			PushMatrix();
			
			// render axes for reference
			DrawAxes((float)ZoomDistance / 20f);
			
			// render space, if active
			if (space != null) 
			{
				// Polls every millisecond so the space is never drawn mid-update; this stalls the
				// frame for as long as updating lasts.
				while(space.IsUpdating)
					System.Threading.Thread.Sleep(1);
				space.Render(this);
			}
			
			foreach(ModuleManager.Entry entry in modulemanager.LoadedModules)
			{
				entry.Module.Render(this);
			}
			

			// highlight whatever node is selected
			if(InputTree.SelectedNode != null) 
			{
				IPresenceNode selected = InputTree.SelectedNode;
				// Only a single Vector3 or a Vector3 array gets highlighted; any other value type
				// draws nothing.
				if( selected.Value is Vector3 ) 
				{
                    DrawPoints(new Vector3[] { (Vector3)selected.Value }, 10f, Color.Red);
				}
				else if(selected.Value is Vector3[]) 
				{
                    DrawPoints((Vector3[])selected.Value, 10f, Color.Red);

				}
			}
			
			

			PopMatrix();
		}

		#endregion
	}
}
