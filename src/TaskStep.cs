/*
 * Runs a quest as ordered steps. The list extension finds the first unfinished step and starts it,
 * and each step checks its conditions to see whether it can pass. Forcing a step to finish resets
 * its conditions, raises process_event and then marks it done.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[System.Serializable]
public class TaskStep
{
	public bool complete;
	public string id;
	[TextArea(3,3)]
	public string text;
	public UnityEvent begin_event = new UnityEvent();
	public UnityEvent process_event = new UnityEvent();
	public TaskStep_Condition[] conditions;


	/// <summary>
	/// Passes when the array is null or every non-null entry passes; null slots are skipped, so an
	/// all-null array also passes.
	/// </summary>
	public bool CheckPass()
	{
		if (conditions == null)
		{
			return true;
		}

		for (int i = 0; i < conditions.Length; i++)
		{
			if (conditions[i] == null)
			{
				continue;
			}

			if (conditions[i].CheckPass() == false)
			{
				return false;
			}
		}
		return true;
	}

	public void Reset()
	{
		complete = false;

		if (conditions == null)
		{
			return;
		}
		
		for (int i = 0; i < conditions.Length; i++)
		{
			if (conditions[i] == null)
			{
				continue;
			}

			conditions[i].Reset();
		}
	}

	public void Process()
	{
		if (complete)
		{
			return;
		}

		// Process never sets complete, so each call on an unfinished step raises begin_event and
		// calls Begin on its conditions again.
		begin_event.Invoke();


		if (conditions == null)
		{
			return;
		}
		
		for (int i = 0; i < conditions.Length; i++)
		{
			if (conditions[i] == null)
			{
				continue;
			}

			conditions[i].Begin();
		}
	}

	public void ForceComplete()
	{
		if (complete)
		{
			return;
		}

		// Reset clears complete, and it is set back only after process_event fires, so handlers
		// still see the step as unfinished.
		Reset();

		process_event.Invoke();
		complete = true;
	}





}

public static class TaskStep_Extension
{
	/// <summary>
	/// Returns the index of the first unfinished step. For example, with steps 0 and 1 done out of
	/// three, it starts step 2 and returns 2; if all are done, or the list is empty, it runs
	/// finish_action and returns Count.
	/// </summary>
	public static int Process(this List<TaskStep> list, UnityAction finish_action)
	{
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].complete == false)
			{
				list[i].Process();
				return i;
			}
		}

		finish_action?.Invoke();

		return list.Count;
	}

	public static void ResetAll(this List<TaskStep> list)
	{
		for (int i = 0; i < list.Count; i++)
		{
			list[i].Reset();
		}
	}

	/// <summary>
	/// An empty list counts as ready.
	/// </summary>
	public static bool AllReady(this List<TaskStep> list)
	{
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].complete == false)
			{
				return false;
			}
		}

		return true;
	}

	public static void ApplyAll(this List<TaskStep> list)
	{
		for (int i = 0; i < list.Count; i++)
		{
			list[i].ForceComplete();
		}
	}

}
