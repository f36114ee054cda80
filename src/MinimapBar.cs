/*
 * Shows each registered ground unit as an icon on a horizontal minimap and keeps the HUD labels
 * and camera overlays up to date. RegisterMinimapIcon creates a hidden sprite for a unit and
 * stores the pair in MinimapIcons. Each Update maps every unit's world x into the map's local x
 * and hides icons outside that range. It also sets which way icons face from team and state, then
 * destroys icons whose unit is gone or whose tank has died. The remaining public methods are
 * setters that other code calls for the background, time, score and the two camera overlays.
 */
using UnityEngine;
using System.Collections;

public class MinimapBar : MonoBehaviour {
    public UISprite MinimapBackgroundSprite;
    public LevelManager LevelManager;

    public UILabel BulliesLabel;
    public UILabel ScoreLabel;
    public UILabel TimeLabel;
    public UISprite InfinitySprite;

    /// <summary>
    /// Holds _MinimapIcon entries only; it is an untyped ArrayList, so every read casts back to
    /// _MinimapIcon.
    /// </summary>
    ArrayList MinimapIcons = new ArrayList();
    public MinimapSecurityCam TankCam;
    public MinimapSecurityCam CastleCam;

    /// <summary>
    /// These four bounds define a linear map from the world-x range (LeftmostUnitPosition to
    /// RightmostUnitPosition) to the icon local-x range on the map; the two world bounds must
    /// differ or the fraction in Update divides by zero.
    /// </summary>
    public float LeftmostUnitPosition;
    public float RightmostUnitPosition;
    public float LeftmostUnitMapPosition;
    public float RightmostUnitMapPosition;

    // Use this for initialization
    void Start ()
    {
    }
	
	// Update is called once per frame
    void Update () {
        float unitFraction = 0f;
        for (int u = 0; u < MinimapIcons.Count; u++)
        {
            _MinimapIcon icon = (_MinimapIcon)MinimapIcons[u];

            // A destroyed Unity object compares equal to null, so its icon is hidden and only
            // flagged here; removal waits for the second loop so this loop's index stays valid.
            if (icon.unit == null)
            {
                icon.MarkedForDeletion = true;
                icon.sprite.alpha = 0f; 
                continue;
            }

            if (icon.unit.GroundUnitType == GroundUnitType.Tank && icon.unit.GroundUnitState == GroundUnitState.Dead)
            {
                icon.MarkedForDeletion = true;
                icon.sprite.alpha = 0f;
                continue;
            }

            // Example: world range 0 to 100 and unit x of 25 give 0.25; with a map range of -200
            // to 200 the icon lands at -200 + 0.25 * 400 = -100.
            unitFraction = (icon.unit.transform.position.x - LeftmostUnitPosition) / (RightmostUnitPosition - LeftmostUnitPosition);

            // Out-of-range units are only made invisible; the position below is still written,
            // extrapolated past the map ends.
            if (unitFraction < 0f || unitFraction > 1f)
            {
                // then the unit is off the screen
                icon.sprite.alpha = 0f;
            }
            else
            {
                icon.sprite.alpha = 1f;
            }

            icon.sprite.transform.localPosition = new Vector3(LeftmostUnitMapPosition + unitFraction * (RightmostUnitMapPosition - LeftmostUnitMapPosition), icon.sprite.transform.localPosition.y, icon.sprite.transform.localPosition.z);

          
            // The living hero's icon copies the sign of its unit's x scale, so it faces
            // the same way.
            if (icon.unit.Team == Team.Friend && icon.unit.GroundUnitType == GroundUnitType.Player && icon.unit.GroundUnitState != GroundUnitState.Dead)
            {
                // Flipping only when the signs differ keeps the icon's scale magnitude, and a unit
                // x scale of exactly zero leaves the icon as it is.
                if (icon.unit.transform.localScale.x < 0f && icon.sprite.transform.localScale.x > 0f)
                {
                    icon.sprite.transform.localScale = new Vector3(-1 * icon.sprite.transform.localScale.x, icon.sprite.transform.localScale.y, icon.sprite.transform.localScale.z);
                }
                else if (icon.unit.transform.localScale.x > 0f && icon.sprite.transform.localScale.x < 0f)
                {
                    icon.sprite.transform.localScale = new Vector3(-1 * icon.sprite.transform.localScale.x, icon.sprite.transform.localScale.y, icon.sprite.transform.localScale.z);
                }
            }
            else
            {
                // Dead friends always end up facing negative x and dead foes positive x, the
                // reverse of how they start; living non-hero units keep their creation facing.
                if (icon.unit.Team == Team.Friend && icon.unit.GroundUnitState == GroundUnitState.Dead)
                {
                    if (icon.sprite.transform.localScale.x > 0f)
                    {
                        icon.sprite.transform.localScale = new Vector3(-1 * icon.sprite.transform.localScale.x, icon.sprite.transform.localScale.y, icon.sprite.transform.localScale.z);
                    }
                }
                else if (icon.unit.Team == Team.Foe && icon.unit.GroundUnitState == GroundUnitState.Dead)
                {
                    if (icon.sprite.transform.localScale.x < 0f)
                    {
                        icon.sprite.transform.localScale = new Vector3(-1 * icon.sprite.transform.localScale.x, icon.sprite.transform.localScale.y, icon.sprite.transform.localScale.z);
                    }
                }
            }
        }

        // delete stuff
        for (int u = 0; u < MinimapIcons.Count; u++)
        {
            // After Remove the next icon shifts into slot u, so u is stepped back to check that
            // slot as well.
            if (((_MinimapIcon)MinimapIcons[u]).MarkedForDeletion)
            {
                Destroy(((_MinimapIcon)MinimapIcons[u]).sprite.gameObject);
                MinimapIcons.Remove(MinimapIcons[u]);
                u--;
            }
        }

        // A negative foe count shows the infinity sprite in place of a remaining/total count.
        if (LevelManager.NumberOfFoes >= 0)
        {
            BulliesLabel.text = "BULLIES: " + LevelManager.NumberOfRemainingFoes + "/" + LevelManager.NumberOfFoes;
            InfinitySprite.alpha = 0f;
        }
        else
        {
            BulliesLabel.text = "BULLIES: ";
            InfinitySprite.alpha = 1f;
        }
	}

    /// <summary>
    /// Locations other than the three handled here leave the current background sprite unchanged.
    /// </summary>
    public void SetLocation(LevelLocation location)
    {
        if (location == LevelLocation.Playground)
        {
            this.MinimapBackgroundSprite.spriteName = "Gameplay_UI_PauseBar_MiniMap_Playground";
        }
        else if (location == LevelLocation.Snow)
        {
            this.MinimapBackgroundSprite.spriteName = "Gameplay_UI_PauseBar_MiniMap_Snow";
        }
        else if (location == LevelLocation.Street)
        {
            this.MinimapBackgroundSprite.spriteName = "Gameplay_UI_PauseBar_MiniMap_Street";
        }
    }

    public void RegisterMinimapIcon(GroundUnit unit)
    {
        // The icon sprite name is the unit type's base name plus "_foe" or "_friend" plus
        // "_minimap_icon", so the atlas needs one icon per type and team.
        string spriteName = NameHelper.GroundUnitSpriteName(unit.GroundUnitType);
        if (unit.Team == Team.Foe)
        {
            spriteName += "_foe";
        }
        else
        {
            spriteName += "_friend";
        }
        spriteName += "_minimap_icon";

        // The sprite is added to this object's parent and drawn from the same atlas as the minimap
        // background.
        UISprite newSprite = NGUITools.AddSprite(transform.parent.gameObject, MinimapBackgroundSprite.atlas, spriteName);

        // Only y is fixed here; x is overwritten every Update from the unit's position.
        newSprite.transform.localPosition = new Vector3(0f, 320f, 0f);
        newSprite.MakePixelPerfect();
        if (unit.Team == Team.Foe)
        {
            // Foe icons start mirrored so they face the opposite way to friends; Update's death
            // flips rely on this starting sign.
            newSprite.transform.localScale = new Vector3(-1f * newSprite.transform.localScale.x, newSprite.transform.localScale.y, newSprite.transform.localScale.z);
        }

        // The hero's icon draws above other unit icons.
        if (unit.GroundUnitType == GroundUnitType.Player)
        {
            newSprite.depth = 5;
        }
        else
        {
            newSprite.depth = 4;
        }

        // Starts invisible so nothing shows at the placeholder position before the first Update
        // places it.
        newSprite.alpha = 0f;

        _MinimapIcon newIcon = new _MinimapIcon();
        newIcon.unit = unit;
        newIcon.sprite = newSprite;

        this.MinimapIcons.Add(newIcon);
    }

    public void SetTime(float time) {
        TimeLabel.text = NameHelper.FormatTime(time);
    }
    public void SetTimeColor(Color c)
    {
        TimeLabel.color = c; 
    }

    public void SetScore(int score)
    {
        ScoreLabel.text = "score: " + score;
    }

    /// <summary>
    /// Both overlays are shown or hidden by scaling to one or zero, so the objects stay active and
    /// their own Update keeps running.
    /// </summary>
    public void ShowTankCam(bool show) {
        if (show)
        {
            TankCam.transform.localScale = Vector3.one;
        }
        else
        {
            TankCam.transform.localScale = Vector3.zero;
        }
    }

    public void ShowCastleTexture(bool show) {
        if (show)
        {
            CastleCam.transform.localScale = Vector3.one;
        }
        else
        {
            CastleCam.transform.localScale = Vector3.zero;
        }
    }

    /// <summary>
    /// Links a unit to its icon sprite; MarkedForDeletion is set in Update's first loop and read in
    /// its second.
    /// </summary>
    class _MinimapIcon {
        public GroundUnit unit;
        public UISprite sprite;
        public bool MarkedForDeletion = false;
    }
}
