/*
 * Three action kinds, with SEND at zero as the default value.
 */
namespace Facebook.Unity {

    public enum OGActionType { SEND, ASKFOR, TURN }
}
