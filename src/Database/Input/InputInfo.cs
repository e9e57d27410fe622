/*
 * Platform-filtered input record with no members beyond those InputPlatformInfo supplies.
 */
namespace MW2.Database.Input {

    public class InputInfo : InputPlatformInfo<InputInfo> {
        
    }

}
