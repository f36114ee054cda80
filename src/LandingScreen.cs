/*
 * Declares an empty MenuScreen subclass, so all its behaviour is inherited from MenuScreen.
 */
using UnityEngine;

public class LandingScreen : MenuScreen {
}
