/*
 * Holds required and optional animators. TimelineNote accepts a note and does nothing.
 */
using UnityEngine;

public class MasterAnimator : MonoBehaviour 
{
    public Animator[] animators = null;
    public Animator[] optionalAnimators = null;

    public void TimelineNote(string aNote)
    {
    }
}
