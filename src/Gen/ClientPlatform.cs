/*
 * Client platform tags numbered by order, with UNKNOWN last as 3.
 */
namespace Gen {
    public enum ClientPlatform {
        ANDROID,
        IOS,
        UNITY,
        UNKNOWN,
    }
}
