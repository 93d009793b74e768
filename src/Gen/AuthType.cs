/*
 * Sign-in methods: DEVICE, GOOGLE, FACEBOOK or DEV, numbered 0 to 3 in that order.
 */
namespace Gen {
    public enum AuthType {
        DEVICE,
        GOOGLE,
        FACEBOOK,
        DEV,
    }
}
