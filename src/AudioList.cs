/*
 * Holds inspector-assigned references to the game's sound effects, grouped by map, panels, items,
 * board tiles, line destroyers, shapes, power-ups, ratings, slots and free fall. AudioManager
 * loads it from the AudioList prefab in Resources and exposes it statically as SoundList, so these
 * fields are read from there and passed to PlaySfx.
 */
using UnityEngine;

public class AudioList : MonoBehaviour {

    public AudioClip saga_map_fold_sfx;
    public AudioClip saga_map_unfold_sfx;
    public AudioClip saga_map_advance_sfx;
    public AudioClip saga_map_levelselect_sfx;
    public AudioClip saga_map_leveldeselect_sfx;
    public AudioClip saga_map_newrating_sfx;

    public AudioClip panel_in_sfx;
    public AudioClip panel_out_sfx;
    public AudioClip panel_displayscores_sfx;
    public AudioClip loading_panel_sfx;

    public AudioClip item_selected_sfx;
    public AudioClip item_unselected_sfx;
    public AudioClip button_sfx;

    public AudioClip board_intro_sfx;
    public AudioClip board_reshuffle;
    public AudioClip board_outro_sfx;
    /// <summary>
    /// Arrays hold several clips for one kind of sound; their contents are set on the prefab, so
    /// they may be empty or contain null entries, which PlaySfx ignores.
    /// </summary>
    public AudioClip[] board_transformation_sfx;
    public AudioClip[] tile_connected_sfx;
    public AudioClip[] tile_removed_sfx;
    public AudioClip[] tile_fall_sfx;
    public AudioClip cinder_tile_layer_sfx;
    public AudioClip cinder_tile_remove_sfx;
    public AudioClip tarnished_tile_layer_sfx;
    public AudioClip paw_tile_spread_sfx;
    public AudioClip paw_tile_removed_sfx;
    public AudioClip blink_tile_A_sfx;
    public AudioClip blink_tile_B_sfx;
    public AudioClip drop_tile_remove_sfx;

    public AudioClip line_destroyer_spawn_sfx;
    public AudioClip line_destroyer_activation_sfx;
    public AudioClip line_destroyer_connection_sfx;
    public AudioClip line_destroyer_upgrade_sfx;

    public AudioClip magic_shape_close_sfx;
    public AudioClip magic_shape_destroy_sfx;

    public AudioClip lasso_shape_close_sfx;
    public AudioClip lasso_shape_destroy_sfx;
    public AudioClip lasso_shape_effect_sfx;

    /// <summary>
    /// One clip per power-up kind, plus a separate connect sound for the butterfly tile.
    /// </summary>
    public AudioClip power_up_moves_sfx;
    public AudioClip power_up_timer_sfx;
    public AudioClip power_up_gus_sfx;
    public AudioClip power_up_matilda_sfx;
    public AudioClip power_up_teddy_sfx;
    public AudioClip power_up_jacqueline_sfx;
    public AudioClip power_up_wishmagictile_sfx;
    public AudioClip power_up_butterflytile_sfx;
    public AudioClip power_up_butterflytile_connect_sfx;

    /// <summary>
    /// The array length comes from the prefab, not from code.
    /// </summary>
    public AudioClip[] rating_star_sfx;

    public AudioClip soot_slot_removed_sfx;
    public AudioClip match_slot_removed_sfx;
    public AudioClip sew_slot_removed_sfx;

    public AudioClip free_fall_move_decrease_sfx;
    public AudioClip free_fall_line_destroy_sfx;

}
