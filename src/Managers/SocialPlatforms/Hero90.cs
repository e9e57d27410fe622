/*
 * Wraps a Hero90ResponseTO and copies its tillSec into seconds; a null response is replaced by an
 * empty one with a zero-length heroes array, leaving seconds at 0.
 */
using MW2.ServerApi;

namespace MW2.Managers.SocialPlatforms
{
    public class Hero90
    {
        public Hero90ResponseTO data;
        public double seconds;

        public Hero90(Hero90ResponseTO data)
        {
            if (data == null)
            {
                this.data = new Hero90ResponseTO();
                this.data.heroes = new Hero90ResponseTO.Item[0];
            }
            else
            {
                this.data = data;
                this.seconds = data.tillSec;
            }
        }
    }
}
