using System;
using System.Collections.Generic;
using System.Linq;

namespace ProximityToolkit.Module
{
	/// <summary>
	/// A setup problem that stays open while other unfinished problems it depends on are listed,
	/// and drops each one from its list as soon as that one signals Fixed.
	/// </summary>
	public abstract class ModuleProblem : IDisposable
	{
		public event ProblemFixedHandler Fixed;
		public event DependencyChangedHandler DependencyChanged;

		private ProximityInputModule parent = null;
		private string label = "";
		private string description = "";
		private ModuleProblemSeverity severity = ModuleProblemSeverity.Minor;
		private bool iscomplete = false;
		private object tag = null;
		private List<ModuleProblem> dependencies = new List<ModuleProblem>();

		public ModuleProblem( ProximityInputModule parent, string label, string description, ModuleProblemSeverity severity )
		{
			this.parent = parent;
			this.label = label;
			this.description = description;
			this.severity = severity;
		}

		public ModuleProblem( ProximityInputModule parent, string label, string description, ModuleProblemSeverity severity, ModuleProblem dependency ) 
		{
			this.parent = parent;
			this.label = label;
			this.description = description;
			this.severity = severity;
			AddDependency( dependency );
		}

		public ModuleProblem( ProximityInputModule parent, string label, string description, ModuleProblemSeverity severity, ModuleProblem[] dependencies ) 
		{
			this.parent = parent;
			this.label = label;
			this.description = description;
			this.severity = severity;

			foreach( ModuleProblem dependency in dependencies )
				AddDependency( dependency );
		}

		/// <summary>
		/// Clears Fixed but leaves DependencyChanged subscribers and the handlers this problem
		/// placed on its dependencies attached.
		/// </summary>
		public void Dispose( ) 
		{
			parent = null;
			dependencies.Clear( );
			Fixed = null;
		}

		public bool IsComplete 
		{
			get { return iscomplete; }
		}
		public bool IsDependent 
		{
			get { return dependencies.Count > 0; }
		}
		public IEnumerable<ModuleProblem> Dependencies 
		{
			get { return dependencies; }
		}
		public ProximityInputModule Parent 
		{
			get { return parent; }
		}
		public string Label 
		{
			get { return label; }
		}
		public string Description 
		{
			get { return description; }
		}
		public ModuleProblemSeverity Severity 
		{
			get { return severity; }
		}
		public object Tag 
		{
			get { return tag; }
			set { tag = value; }
		}

		protected void SignalCompleted( ) 
		{
			// Fires Fixed once per call, so repeated calls notify again; nothing in this class
			// sets iscomplete.
			if( Fixed != null ) Fixed( this );
		}

		public void Activate( ) 
		{
			OnActivated( );
		}

		protected virtual void OnActivated( ) 
		{
		}

		public void AddDependency( ModuleProblem dependency ) 
		{
			// Null, already complete and duplicate dependencies are ignored, so each dependency
			// holds at most one handler from this problem.
			if( dependency != null && !dependency.IsComplete && !dependencies.Contains( dependency ) ) 
			{
				dependencies.Add( dependency );
				dependency.Fixed += new ProblemFixedHandler( dependency_Completed );
				if( DependencyChanged != null ) DependencyChanged( this );
			}
		}

		public void RemoveDependency( ModuleProblem dependency ) 
		{
			if( dependency != null ) 
			{
				// Unhooking with a new delegate works because delegates to the same method on the
				// same instance compare equal. DependencyChanged fires even when the problem was
				// not in the list.
				dependency.Fixed -= new ProblemFixedHandler( dependency_Completed );
				dependencies.Remove( dependency );
				if( DependencyChanged != null ) DependencyChanged( this );
			}
		}

		private void dependency_Completed( ModuleProblem problem ) 
		{
			// Runs inside the dependency's Fixed event, which changes that event's handler list
			// while it is being raised; the invocation already running is unaffected.
			RemoveDependency( problem );
		}
	}
}
