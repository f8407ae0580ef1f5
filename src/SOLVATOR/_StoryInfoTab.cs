/*
 * Holds one story table row with its lists of titles, logos and contents.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SOLVATOR
{
    //剧情表
    public class StoryInfoTab
    {
        public int id;
        /// <summary>
        /// The lists start empty, so a new instance never has null lists.
        /// </summary>
        public List<string> titles = new List<string>();
        public List<string> logos = new List<string>();
        public List<string> contents = new List<string>();
    }
}
