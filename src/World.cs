/// <summary>
/// Holds shared constants for the game: scene names, a default volume, Resources folder prefixes,
/// string keys for player data, store and social links, sound asset names and a counter for outside
/// play. It also offers a number formatter. SoundManager uses deafult_volume whenever no volume is
/// given and puts path_effect in front of each sound name. Because of this, the sound constants
/// must match asset names inside that folder.
/// </summary>
public class World
{
    //씬명
    public const string scene_title = "Title";
    public const string scene_play = "Play";

    //기본값
    public const float deafult_volume = 0.8f;

    //경로
    public const string path_effect = "Sounds/";
    /// <summary>
    /// This has the same value as path_effect; SoundManager loads both music and effects through
    /// path_effect.
    /// </summary>
    public const string path_sound = "Sounds/";

    //플레이어
    public const string player_coin = "player_coin";
    public const string player_best_coin = "player_best_coin";
    public const string player_best_score = "player_best_score";
    public const string player_now_score = "player_now_score";
    public const string player_select_skin = "player_select_skin";
    public const string player_skin_unlock = "player_skin_unlock";


    //URL
    public const string game_url_facebook = "https://social.example/studio/";
    public const string game_url_appstore = "https://store.example/apps/details?id=com.studio.game&hl=ko";
    public const string game_url_appstoreall = "https://store.example/apps/dev?id=0000000000000000000&hl=ko";

    //사운드
    public const string sound_bgm_title_default = "sound_bgm_title_default";
    public const string sound_play_sfx_countdown = "sound_play_sfx_countdown";
    public const string sound_play_sfx_gameover = "sound_play_sfx_gameover";
    public const string sound_play_sfx_gameover_continue = "sound_play_sfx_gameover_continue";
    public const string sound_play_sfx_bonus_score = "sound_play_sfx_bonus_score";
    public const string sound_play_sfx_score = "sound_play_sfx_score";
    public const string sound_play_sfx_car_change = "sound_play_sfx_car_change";
    public const string sound_title_btn_start = "sound_title_btn_start";
    public const string sound_play_sfx_gameover_first = "sound_play_sfx_gameover_first";
    public const string sound_play_sfx_coin = "sound_play_sfx_coin";
    public const string sound_common_sfx_skin_select = "sound_common_sfx_skin_select";


    //게임외부
    public const string game_car_deactive_count = "game_car_deactive_count";



    /// <summary>
    /// "{0:n0}" adds the current culture's group separators and drops decimals; for example,
    /// 1234567 becomes "1,234,567" in an English culture.
    /// </summary>
    public static string ChangeCountFormat(int num)
    {
        return string.Format("{0:n0}", num);
    }
}
