/*
 * Names the game's sound effects and music tracks as two enums; the file holds nothing but these.
 */
using UnityEngine;

namespace ElriVex.Component.Audio
{
    /// <summary>
    /// Sound effect names take implicit values from ball_hit as 0 to victory_middle as 31, so
    /// inserting a member shifts every later value.
    /// </summary>
    public enum SoundResources
    {
        ball_hit,
        ball_miss,
        ball_shiver_1,
        ball_shiver_2,
        ball_shiver_3,
        ball_throw_1,
        ball_throw_2,
        ball_throw_3,
        chest_open,
        click,
        coins_ringing,
        encounter_attack,
        error,
        item_appeared,
        list_close,
        list_open,
        magic_touch,
        monster_agression,
        monster_appeared_near,
        monster_calm,
        monster_captured,
        monster_fall,
        monster_food_eating,
        monster_healed,
        monster_jump,
        monster_released,
        monster_ressurected,
        screen_open,
        state_change,
        victory_high,
        victory_low,
        victory_middle
    }

    /// <summary>
    /// Music track names, numbered music_active_objects 0 through music_fight 3.
    /// </summary>
    public enum MusicResources
    {
        music_active_objects,
        music_catching,
        music_common,
        music_fight
    }

}
