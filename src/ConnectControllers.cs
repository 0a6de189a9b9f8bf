using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// Plain class, not a MonoBehaviour: it is built with a join button name and works out every input
/// axis and button name this player reads.
/// </summary>
public class ConnectControllers
{
  // Controller Enum
  public enum ControllerList
  {
    /// <summary>
    /// The order here is the order SetInteractIcon switches on; the default case falls back to the
    /// Xbox icons.
    /// </summary>
    keyboard1,
    keyboard2,
    xbox,
    ps4
  }

  // Enum storage
  public ControllerList myController;

  // Join button name
  public string joinName;

  // UI Button Images
  public Image fishingIcon = null;
  public Image throwIcon = null;
  public Image slapIcon = null;
  public Image jumpIcon = null;
  public Image dashIcon = null;
  public Image parryIcon = null;

  // Controller Icons
  private Sprite[] ps4ControllerIcon;
  private Sprite[] xboxControllerIcon;
  private Sprite[] keyboard1Icon;
  private Sprite[] keyboard2Icon;
  /// <summary>
  /// Points at whichever icon array matched the detected controller, so other UI can pick button
  /// sprites from it.
  /// </summary>
  public Sprite[] buttonIcons;

  // Audio
  private AudioManager audioManager;

  // Controller Details
  // Get player number
  public int playerNum { get; private set; }

  // Button Names
  public string jumpButtonName { get; private set; }
  public string interactButtonName { get; private set; }
  public string slapButtonName { get; private set; }

  public string verticalAxisName { get; private set; }
  public string altVerticalAxisName { get; private set; }

  public string throwButtonName { get; private set; }

  public string lBumperButtonName { get; private set; }
  public string rBumperButtonName { get; private set; }

  public string lTriggerButtonName { get; private set; }
  public string rTriggerButtonName { get; private set; }

  // Set Horizontal axis value
  public string altHorizontalAxisName;
  /// <summary>
  /// Keyboard players get the same name in both horizontal fields, so code reading either axis sees
  /// the same input.
  /// </summary>
  public string horizontalAxisName; 

  // Constructor
  public ConnectControllers(Image image, Sprite[] ps4Icon, Sprite[] xboxIcon, Sprite[] keyboard1Icon, Sprite[] keyboard2Icon, int playerNumFromManager, 
    string joinButtonName)
  {
    // Store the join button for this player
    joinName = joinButtonName;
    // Store the player number for the player games
    playerNum = playerNumFromManager;
    // Store the fishing icon UI button
    fishingIcon = image;
    // Store the Icons for the controller type
    ps4ControllerIcon = ps4Icon;
    // Each icon array must hold at least one sprite, since element 0 is read for the fishing icon.
    xboxControllerIcon = xboxIcon;
    this.keyboard1Icon = keyboard1Icon;
    this.keyboard2Icon = keyboard2Icon;
    // Set the buttons for the player
    CheckWhichControllersAreConnected(joinName);
    // Set the interact icon for the button
    SetInteractIcon();
  }

  // Start
  void start()
  {
    // Storing the audio manager
    audioManager = AudioManager.instance;
  }

  // Setting Interact icon
  public void SetInteractIcon()
  {
    // Switch on all of the controllers
    switch (myController)
    {
      // Keyboard 1
      case ControllerList.keyboard1:
        // Element 0 of each icon set is taken to be the interact button sprite.
        fishingIcon.sprite = keyboard1Icon[0];
        buttonIcons = keyboard1Icon;
        break;
      // Keyboard 2
      case ControllerList.keyboard2:
        fishingIcon.sprite = keyboard2Icon[0];
        buttonIcons = keyboard2Icon;
        break;
      // Xbox
      case ControllerList.xbox:
        fishingIcon.sprite = xboxControllerIcon[0];
        buttonIcons=xboxControllerIcon;
        break;
      // Ps4
      case ControllerList.ps4:
        fishingIcon.sprite = ps4ControllerIcon[0];
        buttonIcons = ps4ControllerIcon;
        break;
      // Only reached if myController holds a value outside the four listed.
      default:
        fishingIcon.sprite = xboxControllerIcon[0];
        buttonIcons = xboxControllerIcon;
        break;
    }
  }

  // Check which icon is set with join button name
  private void CheckWhichControllersAreConnected(string joinName)
  {
    // Get last character
    string player = joinName.Substring(joinName.Length - 1, 1);

    // Convert our character to an integer for player number
    int playerNum = int.Parse(player);

    // Keyboard
    if (joinName == "KeyboardJump1" || joinName == "KeyboardJump2")
    {
      // Set keyboard controller
      if (joinName == "KeyboardJump1")
      {
        // The exact strings "KeyboardJump1" and "KeyboardJump2" are the only join names treated as
        // keyboards.
        myController = ControllerList.keyboard1;
      }
      else
      {
        myController = ControllerList.keyboard2;
      }

      // Set axis values
      horizontalAxisName = "KeyboardHorizontal" + playerNum;
      // Every name is the prefix plus the player number, e.g. "KeyboardJump2" gives
      // "KeyboardHorizontal2", which must match an axis set up in the Input Manager.
      altHorizontalAxisName = "KeyboardHorizontal" + playerNum;

      // Set jump button name
      jumpButtonName = "KeyboardJump" + playerNum;

      // Set interact button name
      interactButtonName = "KeyboardInteract" + playerNum;

      // Set slap button name
      slapButtonName = "KeyboardSlap" + playerNum;

      // Set vertical axis
      verticalAxisName = "KeyboardJumpDown" + playerNum;
      altVerticalAxisName = "KeyboardJumpDown" + playerNum;

      // Set throw button name
      throwButtonName = "KeyboardThrow" + playerNum;

      // Set L & R Bumpers
      lBumperButtonName = "KeyboardL" + playerNum;
      rBumperButtonName = "KeyboardR" + playerNum;

      // Set L & R Triggers
      lTriggerButtonName = "KeyboardZL" + playerNum;
      rTriggerButtonName = "KeyboardZR" + playerNum;
    } // End keyboard
    else
    {
      // Get our joystick names
      int joystickNameLength = UnityEngine.Input.GetJoystickNames()[playerNum - 1].Length;

      // Check lengths for each controller
      // Ps4
      if (joystickNameLength == 19)
      {
        // The controller type is guessed from the length of the joystick's reported name: 19
        // characters is treated as PS4 and 33 as Xbox.
        myController = ControllerList.ps4;

        // Set horizontal axis
        horizontalAxisName = "Ps4Horizontal" + playerNum;
        altHorizontalAxisName = "altPs4Horizontal" + playerNum;

        // Set jump button name
        jumpButtonName = "Ps4Jump" + playerNum;

        // Set interact button name
        interactButtonName = "Ps4Interact" + playerNum;

        // Set slap button name
        slapButtonName = "Ps4Slap" + playerNum;

        // Set vertical axis
        verticalAxisName = "Ps4JumpDown" + playerNum;
        altVerticalAxisName = "altPs4JumpDown" + playerNum;

        // Set throw button name
        throwButtonName = "Ps4Throw" + playerNum;

        // Set L & R Bumpers
        lBumperButtonName = "Ps4LBumper" + playerNum;
        rBumperButtonName = "Ps4RBumper" + playerNum;

        // Set L & R Triggers
        lTriggerButtonName = "Ps4LTrigger" + playerNum;
        rTriggerButtonName = "Ps4RTrigger" + playerNum;
      }
      // Xbox
      else if (joystickNameLength == 33)
      {
        // Gamepads use a separate "alt" axis name for the second stick or axis layout, unlike
        // keyboards.
        myController = ControllerList.xbox;  

        // Set horizontal axis
        horizontalAxisName = "XboxHorizontal" + playerNum;
        altHorizontalAxisName = "altXboxHorizontal" + playerNum;

        // Set jump button name
        jumpButtonName = "XboxJump" + playerNum;

        // Set interact button name
        interactButtonName = "XboxInteract" + playerNum;

        // Set slap button name
        slapButtonName = "XboxSlap" + playerNum;

        // Set vertical axis
        verticalAxisName = "XboxJumpDown" + playerNum;
        altVerticalAxisName = "altXboxJumpDown" + playerNum;

        // Set throw button name
        throwButtonName = "XboxThrow" + playerNum;

        // Set L & R Bumpers
        lBumperButtonName = "XboxLBumper" + playerNum;
        rBumperButtonName = "XboxRBumper" + playerNum;

        // Set L & R Triggers
        lTriggerButtonName = "XboxLTrigger" + playerNum;
        rTriggerButtonName = "XboxRTrigger" + playerNum;
      } // End Xbox

      // No controllers 
      else if (joinName.Contains("Xbox"))
      {
        // When the name length matches neither value, the join button name decides the layout
        // instead.
        myController = ControllerList.xbox;

        // Set horizontal axis
        horizontalAxisName = "XboxHorizontal" + playerNum;
        altHorizontalAxisName = "altXboxHorizontal" + playerNum;

        // Set jump button name
        jumpButtonName = "XboxJump" + playerNum;

        // Set interact button name
        interactButtonName = "XboxInteract" + playerNum;

        // Set slap button name
        slapButtonName = "XboxSlap" + playerNum;

        // Set vertical axis
        verticalAxisName = "XboxJumpDown" + playerNum;
        altVerticalAxisName = "altXboxJumpDown" + playerNum;

        // Set throw button name
        throwButtonName = "XboxThrow" + playerNum;

        // Set L & R Bumpers
        lBumperButtonName = "XboxLBumper" + playerNum;
        rBumperButtonName = "XboxRBumper" + playerNum;

        // Set L & R Triggers
        lTriggerButtonName = "XboxLTrigger" + playerNum;
        rTriggerButtonName = "XboxRTrigger" + playerNum;
      }
      else if (joinName.Contains("Ps4"))
      {
        // If the join name holds neither "Xbox" nor "Ps4", no branch runs and every button name
        // stays null.
        myController = ControllerList.ps4;

        // Set horizontal axis
        horizontalAxisName = "Ps4Horizontal" + playerNum;
        altHorizontalAxisName = "altPs4Horizontal" + playerNum;

        // Set jump button name
        jumpButtonName = "Ps4Jump" + playerNum;

        // Set interact button name
        interactButtonName = "Ps4Interact" + playerNum;

        // Set slap button name
        slapButtonName = "Ps4Slap" + playerNum;

        // Set vertical axis
        verticalAxisName = "Ps4JumpDown" + playerNum;
        altVerticalAxisName = "altPs4JumpDown" + playerNum;

        // Set throw button name
        throwButtonName = "Ps4Throw" + playerNum;

        // Set L & R Bumpers
        lBumperButtonName = "Ps4LBumper" + playerNum;
        rBumperButtonName = "Ps4RBumper" + playerNum;

        // Set L & R Triggers
        lTriggerButtonName = "Ps4LTrigger" + playerNum;
        rTriggerButtonName = "Ps4RTrigger" + playerNum;
      }
    }
  } // End method
} // End class
