/// <summary>
/// Kinds of info window, from general info through menu button, building, unit and resource stat
/// panels to notifications.
/// </summary>
public enum InfoWindowType {
    INFO,

    MENU_BUTTON_INFO,
    MENU_BUTTON_INFO_PRICE,
    MENU_BUTTON_INFO_HELP,

    BUILDING_INFO,
    UNIT_INFO,
    RESURRECTION_UNIT_INFO,

    STAT_GOLD_INFO,
    STAT_FOOD_INFO,

    STAT_STONE_INFO,
    STAT_WOOD_INFO,

    STAT_SPEC_INFO,
    STAT_PEOPLE_INFO,

    STAT_ARMY_INFO,
    STAT_MOOD_INFO,

    NOTIFICATION_INFO,

}
