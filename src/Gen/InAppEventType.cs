/*
 * In-app event kinds: APP_FIRST_START 0, EVENT_1_NEAR_AIM 1, EVENT_2_FAR_AIM 2.
 */
namespace Gen {
    public enum InAppEventType {
        APP_FIRST_START,
        EVENT_1_NEAR_AIM,
        EVENT_2_FAR_AIM
    }
}
