using System;
using System.Collections.Generic;
using System.Collections;
namespace IXMENEX
{
	#region Internal Classes
	/// <summary>
	/// Collection of CBA qure cells.
	/// </summary>
	internal class CBACellCollection : CollectionBase
	{
		/// <summary>
		/// Gets or sets the <see cref="CellReadIO"/> with the specified index.
		/// </summary>
		public CellReadIO this[int index] 
		{
			get {return (CellReadIO)(List[index]);}
			set {List[index] = value;}
		}

		/// <summary>
		/// Adds a new test engine.
		/// </summary>
		/// <param name="NewEngine">The new engine.</param>
		/// <returns>The added engine.</returns>
		public CellReadIO Add(CellReadIO NewEngine)
		{
			// CollectionBase rejects null with ArgumentNullException.
			List.Add(NewEngine);
			return NewEngine;
		}

		/// <summary>
		/// Connects to each CBA device.
		/// </summary>
		public void InitialConnect()
		{
		}

		/// <summary>
		/// Gets the index of the <see cref="CellReadIO"/>.
		/// </summary>
		/// <param name="e">The engine to find in the collection.</param>
		/// <returns>The index of the engine, or -1 if it is not found.</returns>
		public int IndexOf(CellReadIO e)
		{
			return List.IndexOf(e);
		}

		/// <summary>
		/// Removes the specified engine.
		/// </summary>
		/// <param name="RemoveEngine">The engine to remove.</param>
		public void Remove(CellReadIO RemoveEngine)
		{
			// CollectionBase throws ArgumentException when the engine is not in the list.
			List.Remove(RemoveEngine);
		}

		/// <summary>
		/// Determines whether the collection contains the specified engine.
		/// </summary>
		/// <param name="e">The e.</param>
		/// <returns>True if the engine is in the collection.</returns>
		public bool Contains(CellReadIO e)
		{
			return List.Contains(e);
		}

		/// <summary>
		/// Gets the sync root.
		/// </summary>
		/// <returns>An object that can be used to synchronize access to the <see cref="T:System.Collections.ICollection"/>.</returns>
		public object SyncRoot
			{ get { return List.SyncRoot; } }

		/// <summary>
		/// Gets the connected count.
		/// </summary>
		/// <value>The connected count.</value>
		public int ConnectedCount
		{
			get
			{
				int i = 0;
				// Each item is cast to CellReadIO, and the count runs without taking any lock.
				foreach (CellReadIO cell in this)
				{
					if (cell.Started) 
						i+=1;
				}
				return i;

			}
		}

		/// <summary>
		/// Gets from serial.
		/// </summary>
		/// <param name="Serial">The serial.</param>
		/// <returns>The started cell with the serial, or null.</returns>
		public CellReadIO GetFromSerial(uint Serial)
		{
			// Locks this collection object, which excludes only other code locking the same
			// instance. Null is returned for an empty list or no match.
			lock(this)
			{
				foreach (CellReadIO cell in this)
				{
					// Skips a cell with a matching serial that is not started and keeps scanning,
					// so with duplicate serials the first started one is returned.
					if (cell.SerialNumber == Serial && cell.Started)
						return cell;
				}
			}
			return null;

		}

		/// <summary>
		/// Gets from serial ignore started.
		/// </summary>
		/// <param name="Serial">The serial.</param>
		/// <returns>The cell with the serial, or null.</returns>
		public CellReadIO GetFromSerialIgnoreStarted(uint Serial)
		{
			lock(this)
			{
				foreach (CellReadIO cell in this)
				{
					// Started is ignored here, so the first cell with the serial wins even if it
					// is stopped.
					if (cell.SerialNumber == Serial)
						return cell;
				}
			}
			return null;
		}		
	}
	#endregion
}
