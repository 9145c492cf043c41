using System;

namespace Nornenia.Utils
{
	/// <summary>
	/// Struct that allows for storage of a third state on top of the normal boolean state
	/// </summary>
	public struct TriState : IComparable<TriState>
	{
		/// <summary>
		/// NotSet is the zero value, so default(TriState) and new TriState() are unset.
		/// </summary>
		private State _state;

		/// <summary>
		/// The state of the TriState
		/// </summary>
		public enum State : byte
		{
			/// <summary>
			/// No value has been set
			/// </summary>
			NotSet,
			/// <summary>
			/// Value has been set, can be read as true
			/// </summary>
			True,
			/// <summary>
			/// Value has been set, can be read as false
			/// </summary>
			False
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="value">Value to set in the tristate</param>
		public TriState(bool value)
		{
			_state = value ? State.True : State.False;
		}

		/// <summary>
		/// Copy Constructor
		/// </summary>
		/// <param name="value">value to initialize the TriState with</param>
		public TriState(TriState value)
		{
			_state = value._state;
		}

		/// <summary>
		/// Implicit cast between bool and TriState
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static implicit operator TriState(bool val)
		{
			return new TriState(val);
		}

		/// <summary>
		/// Implicit cast between bool and TriState
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static implicit operator bool(TriState val)
		{
			// This goes through IsTrue, so using an unset TriState as a bool, for example in an
			// if, throws ApplicationException.
			return val.IsTrue;
		}

		/// <summary>
		/// Value of the TriState
		/// </summary>
		public State Value
		{
			get { return _state; }
			set { _state = value; }
		}

		/// <summary>
		/// Whether the TriState is true
		/// </summary>
		public bool IsTrue
		{
			get
			{
				CheckIfValid();
				return _state == State.True;
			}
		}

		/// <summary>
		/// Whether the TriState is filse
		/// </summary>
		public bool IsFalse
		{
			get
			{
				CheckIfValid();
				return _state == State.False;
			}
		}

		/// <summary>
		/// Whether the TriState has been set to either true or false
		/// </summary>
		public bool IsSet
		{
			get { return _state != State.NotSet; }
		}

		/// <summary>
		/// Whether the TriState hasn't been set 
		/// </summary>
		public bool IsNotSet
		{
			get { return _state == State.NotSet; }
		}

		/// <summary>
		/// Sets the state as unset
		/// </summary>
		public void Clear()
		{
			_state = State.NotSet;
		}

		/// <summary>
		/// IsTrue and IsFalse throw when the state is unset. IsSet, IsNotSet, Value and ToString
		/// never throw.
		/// </summary>
		private void CheckIfValid()
		{
			if (IsNotSet)
				throw new System.ApplicationException("Triple State boolean is not set");
		}

		/// <summary>
		/// String representation of the state
		/// </summary>
		/// <returns>String</returns>
		public override string ToString()
		{
			// Yields "NotSet", "True" or "False".
			return _state.ToString();
		}

		/// <summary>
		/// Ordering follows the enum values: NotSet &lt; True &lt; False. It is reachable only
		/// through IComparable&lt;TriState&gt;.
		/// </summary>
		int IComparable<TriState>.CompareTo(TriState other)
		{
			return this._state.CompareTo(other._state);
		}
	}
}
