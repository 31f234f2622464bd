/*
 * Represents a labelled request or problem that a module raises, with a severity, which can wait
 * on other requests. Each dependency's Fixed event is subscribed to, so when a dependency calls
 * SignalCompleted this request drops it from its list and raises DependencyChanged. The request
 * itself becomes complete only when a subclass calls SignalCompleted, not when its dependencies
 * clear. Activate forwards to the overridable OnActivated hook, and Dispose detaches from
 * dependencies and clears Fixed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProximityToolkit.Module
{
	public delegate void ProblemFixedHandler( ModuleRequest request );
	public delegate void DependencyChangedHandler( ModuleRequest request );
	public delegate void TaskRequestedHandler( ModuleRequest request );

	public enum ModuleRequestSeverity
	{
		Standard,
		Request,
		Problem
	}

	public abstract class ModuleRequest : IDisposable
	{
		public event ProblemFixedHandler Fixed;
		public event DependencyChangedHandler DependencyChanged;

		private ProximityInputModule parent = null;
		private string label = "";
		private string description = "";
		private ModuleRequestSeverity severity = ModuleRequestSeverity.Standard;
		private bool iscomplete = false;
		private object tag = null;
		/// <summary>
		/// Entries are non-null and distinct, and were incomplete when added; each has
		/// dependency_Completed attached to its Fixed event.
		/// </summary>
		private List<ModuleRequest> dependencies = new List<ModuleRequest>();

		public ModuleRequest( ProximityInputModule parent, string label, string description, ModuleRequestSeverity severity )
		{
			this.parent = parent;
			this.label = label;
			this.description = description;
			this.severity = severity;
		}

		public ModuleRequest( ProximityInputModule parent, string label, string description, ModuleRequestSeverity severity, ModuleRequest dependency ) 
		{
			this.parent = parent;
			this.label = label;
			this.description = description;
			this.severity = severity;
			AddDependency( dependency );
		}

		public ModuleRequest( ProximityInputModule parent, string label, string description, ModuleRequestSeverity severity, ModuleRequest[] dependencies ) 
		{
			this.parent = parent;
			this.label = label;
			this.description = description;
			this.severity = severity;

			// A null array throws here, while null elements are skipped by AddDependency.
			foreach( ModuleRequest dependency in dependencies )
				AddDependency( dependency );
		}

		/// <summary>
		/// Clears Fixed and takes this problem's handlers off its dependencies, but leaves
		/// DependencyChanged subscribers attached.
		/// </summary>
		public void Dispose( ) 
		{
			parent = null;
			foreach( ModuleRequest dependency in dependencies )
				dependency.Fixed -= new ProblemFixedHandler( dependency_Completed );
			dependencies.Clear( );
			Fixed = null;
		}

		public bool IsComplete 
		{
			get { return iscomplete; }
		}
		public bool IsDependent 
		{
			// Turns false once every dependency has signalled completion, since each one removes
			// itself through dependency_Completed.
			get { return dependencies.Count > 0; }
		}
		public IEnumerable<ModuleRequest> Dependencies 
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
		public ModuleRequestSeverity Severity 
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
			// Marks the request complete, then fires Fixed once per call, so repeated calls notify
			// again.
			iscomplete = true;
			if( Fixed != null ) Fixed( this );
		}

		public void Activate( ) 
		{
			OnActivated( );
		}

		protected virtual void OnActivated( ) 
		{
		}

		public void AddDependency( ModuleRequest dependency ) 
		{
			// Null, already complete or already listed requests are ignored, and DependencyChanged
			// is not raised for them.
			if( dependency != null && !dependency.IsComplete && !dependencies.Contains( dependency ) ) 
			{
				dependencies.Add( dependency );
				dependency.Fixed += new ProblemFixedHandler( dependency_Completed );
				if( DependencyChanged != null ) DependencyChanged( this );
			}
		}

		public void RemoveDependency( ModuleRequest dependency ) 
		{
			if( dependency != null ) 
			{
				dependency.Fixed -= new ProblemFixedHandler( dependency_Completed );
				dependencies.Remove( dependency );
				// Raised even when the dependency was not in the list.
				if( DependencyChanged != null ) DependencyChanged( this );
			}
		}

		private void dependency_Completed( ModuleRequest problem ) 
		{
			// For example, with dependencies B and C, B completing leaves only C and raises
			// DependencyChanged; C completing then makes IsDependent false, while IsComplete stays
			// false.
			RemoveDependency( problem );
		}
	}
}
