/*
 * Enumerations the dialogue editor uses to classify phases, wait modes, variable types and scopes.
 * They also cover the comparison operators used in variable conditions and the assignment
 * operators used in variable updates.
 */
using UnityEngine;

namespace DialoguerEditor
{
	public enum DialogueEditorPhaseTypes
	{
		TextPhase,
		BranchedTextPhase,
		WaitPhase,
		SetVariablePhase,
		ConditionalPhase,
		SendMessagePhase,
		EndPhase,
		EmptyPhase
	};
	
	public enum DialogueEditorWaitTypes
	{
		Seconds,
		Frames,
		Continue
	};

	public enum VariableEditorTypes
	{
		Boolean,
		Float,
		String
	}

	public enum VariableEditorScopes
	{
		Global,
		Local
	}
	
	public enum VariableEditorGetEquation
	{
		Equals,
		NotEquals,
		GreaterThan,
		LessThan,
		EqualOrGreaterThan,
		EqualOrLessThan
	}

	public enum VariableEditorSetEquation
	{
		Equals,
		Add,
		Subtract,
		Multiply,
		Divide,
		Toggle,
	}

}
