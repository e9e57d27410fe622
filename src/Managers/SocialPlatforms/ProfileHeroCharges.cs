/*
 * Models a hero's charges as a refilling timer, where sec is the time still needed to reach a full
 * count. count is derived from sec: sec equal to secMax means zero charges, and sec 0 means
 * countMax. While secUnlim is positive, charges count as unlimited and count is held at countMax.
 */
using MW2.ServerApi;


using UnityEngine;

namespace MW2.Managers.SocialPlatforms
{
    public class ProfileHeroCharges
    {
        public int count;
        public int countMax;
        public float sec;
        public int secMax;
        public float secUnlim;

        public ProfileHeroCharges(ProfileResponseTO.ChargesTO serverInfo)
        {
            if (serverInfo == null)
                return;
            this.count = serverInfo.count;
            this.countMax = serverInfo.countMax;
            this.sec = serverInfo.sec;
            this.secMax = serverInfo.secMax;
            this.secUnlim = serverInfo.secUnlim;
        }

        /// <summary>
        /// Seconds worth one charge: secMax 600 and countMax 5 give 120.
        /// </summary>
        public float GetCostOneSeconds()
        {
            return this.secMax / (float)this.countMax;
        }


        public void SetMax()
        {
            this.sec = 0;
            this.UpdateCount();
        }

        /// <summary>
        /// Adding charges removes their worth of time from sec; sec is not clamped here.
        /// </summary>
        public void AddCount(int value)
        {
            this.sec -= GetCostOneSeconds() * value;
            this.UpdateCount();
        }

        public void SubtractCount(int value)
        {
            this.sec += GetCostOneSeconds() * value;
            this.UpdateCount();
        }

        public int GetRemaining()
        {
            return this.countMax - this.count;
        }
        public bool IsUnlimited()
        {
            return this.secUnlim > 0;
        }


        /// <summary>
        /// Example: secMax 600, countMax 5, sec 250 gives floor(350 / 600 × 5) = floor(2.92) = 2.
        /// </summary>
        public void UpdateCount()
        {
            this.count = Mathf.FloorToInt((this.secMax - this.sec) / this.secMax * this.countMax);
        }

        /// <summary>
        /// secUnlim drops on every call, even below zero. Returns true only if the refill timer
        /// moved. ended is set when sec reached zero on this tick.
        /// </summary>
        public bool SubtractChargeTime(float deltaTime, out bool ended)
        {
            var result = false;
            ended = false;
            secUnlim -= deltaTime;
            if (secUnlim <= 0)
            {
                if (sec > 0)
                {
                    this.sec -= deltaTime;
                    result = true;
                    if (this.sec <= 0)
                    {
                        this.sec = 0;
                        ended = true;
                    }
                }
                this.UpdateCount();
            }
            else
            {
                count = countMax;
            }
            return result;
        }
    }
}
