/*
 * Drives an idle deer's Animator by choosing, at random intervals between min_idle_time and
 * max_idle_time seconds, one of four bool parameters to set while clearing the rest. The four
 * percent fields split a roll of 0–99 into consecutive bands. Every frame, once the animator is no
 * longer in "idle_base", all four bools are cleared so the chosen one does not stay set.
 */
using UnityEngine;
using System;

public class Deer : MonoBehaviour
{
    Animator animator = null;
    float timer = 0.0f;
    float change_anim_time = 0.0f;

    public int eat_percent = 25;
    public int idle_head_percent = 25;
    public int look_left_percent = 25;
    public int look_right_percent = 25;
    public float min_idle_time = 4.0f;
    public float max_idle_time = 8.0f;

    void Start( )
    {
        animator = GetComponent<Animator>();

        if ( animator != null )
        {
            animator.SetBool( "eat", false );        
            animator.SetBool( "look_left", false );        
            animator.SetBool( "look_right", false );        
            animator.SetBool( "idle_head", false );        
        }
        // First interval before any animation is picked; the float Range includes both ends.
        change_anim_time = UnityEngine.Random.Range( min_idle_time, max_idle_time );
        timer = 0.0f;
    }

    void Update( )
    {
        // Clears every flag before picking, so at most one is true after each roll.
        timer += Time.deltaTime;
        if ( timer >= change_anim_time )
        {
            change_anim_time = UnityEngine.Random.Range( min_idle_time, max_idle_time );
            timer = 0.0f;
            if ( animator != null )
            {
                animator.SetBool( "eat", false );        
                animator.SetBool( "look_left", false );        
                animator.SetBool( "look_right", false );        
                animator.SetBool( "idle_head", false );        
            }
            // With the defaults: 0–24 eat, 25–49 idle_head, 50–74 look_left, 75–99 look_right. The
            // final else takes whatever remains, so if the first three bands sum to 100 or more,
            // look_right is never chosen.
            int rnd = UnityEngine.Random.Range( 0, 100 );
            if ( rnd < eat_percent )
            {
                if ( animator != null )
                {
                    animator.SetBool( "eat", true );        
                }
            }
            else if ( rnd < ( eat_percent + idle_head_percent ) )
            {
                if ( animator != null )
                {
                    animator.SetBool( "idle_head", true );        
                }
            }
            else if ( rnd < ( eat_percent + idle_head_percent + look_left_percent ) )
            {
                if ( animator != null )
                {
                    animator.SetBool( "look_left", true );        
                }
            }
            else
            {
                if ( animator != null )
                {
                    animator.SetBool( "look_right", true );        
                }
            }
        }
        if ( animator != null )
        {
            // Once the transition out of "idle_base" has started, the trigger bools are no longer
            // needed and are reset.
            if ( !animator.GetCurrentAnimatorStateInfo( 0 ).IsName( "idle_base" ) )
            {
                animator.SetBool( "eat", false );        
                animator.SetBool( "look_left", false );        
                animator.SetBool( "look_right", false );        
                animator.SetBool( "idle_head", false );        
            }
        }
    }
}
