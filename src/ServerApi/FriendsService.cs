/*
 * Request and response shapes for a user search by text.
 */
namespace MW2.ServerApi
{
    public class SearchUsersTO : ModelTO
    {
        public string search;
    }

    public class SearchUsersResponseTO : ModelTO
    {
        public FriendListTO.FriendItem[] profiles;
    }
}
