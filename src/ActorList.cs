using System;
using System.Collections.Generic;
using System.Linq;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using GP;

namespace GP
{
    /// <summary>
    /// An enhanced version of the generic List class, including Actor specific methods. 
    /// </summary>
    public class ActorList : List<Actor>
    {
        /// <summary>
        /// Finds the Body of the first actor whose body has this tag.
        /// </summary>
        /// <param name="BodyTag">string</param>
        /// <returns>Body</returns>
        public Body GetActorBodyWithBodyTag(string BodyTag)
        {
            foreach (Actor item in this)
            {
                if (item.Body != null)
                {
                    // Returns the first match in list order; with duplicate tags later actors are
                    // never found.
                    if (item.Body.Tag == BodyTag)
                        return item.Body;
                }
            }
            return null;
        }
        
        /// <summary>
        /// Finds the first actor whose body has this tag.
        /// </summary>
        /// <param name="BodyTag">string</param>
        /// <returns>Actor</returns>
        public Actor GetActorWithBodyTag(string BodyTag)
        {
            foreach (Actor item in this)
            {
                if (item.Body != null)
                {
                    if (item.Body.Tag == BodyTag)
                        return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Disposes inactive actors, then uses RemoveAll method pumping in inactive delegate.
        /// </summary>
        public void RemoveInactive()
        {
            // Dispose runs before removal because RemoveAll drops the actors from the list without
            // disposing them.
            foreach (Actor item in this)
            {
                if (item.IsActive == false)
                {
                    item.Dispose();
                }
            }

            // Removing after the loop keeps the list unchanged while it is being enumerated.
            this.RemoveAll(Actor.IsInactive);
        }

        /// <summary>
        /// This culls the ActorList if the actor has strayed out of the CullBox.
        /// </summary>
        public void Cull()
        {
            // The box is rebuilt from Dashboard limits on every call, so changes to those limits
            // apply at once.
            AABB cullBox = new AABB(Dashboard.CullMin, Dashboard.CullMax);

            foreach (Actor item in this)
            {
                // Static bodies and actors without a body are never culled.
                if ((item.Body != null) && (item.Body.IsStatic == false))
                {
                    if (cullBox.Contains(item.Body.Position) == false)
                    {
                        if (item.IsCullable == true)
                        {
                            // Culled actors are only marked inactive here; RemoveInactive disposes
                            // them and takes them out of the list.
                            item.IsActive = false;
                            item.UpdateAfterCull(); 
                        }
                    }
                }
            }
        }
    }
}
