/*
 * Starts the animation at a random normalized time when enabled, so copies do not play in step.
 * With no name set, it replays the clip currently on layer 0, which needs at least one clip there.
 */
using UnityEngine;

public class RandomAnimationTime : MonoBehaviour
{
    public string animationName = "";

    private void OnEnable()
    {
        var anim = GetComponent<Animator>();
        if (animationName != "")
        {
            anim.Play(animationName, 0, Random.value);
        }
        else
        {
            var clips = anim.GetCurrentAnimatorClipInfo(0);

            anim.Play(clips[0].clip.name, 0, Random.value);
        }
    }
}
