/*
 * In editor mode, the object moves from level to level and logs its position every frame. As it
 * passes each next level, it picks evenly spaced frames from that stretch, spawns dots there and
 * records how many dots the stretch got. The Save button writes those dots and counts as JSON.
 * Outside editor mode, Load reads the JSON back and adds the dots of every level before the
 * current one at once. When DataScript asks for it, Load holds back the newest level's dots so
 * Draw can add them one by one before calling the map animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;
using Alrelix;

namespace Alrelix
{
    public class PlayerDemo : MonoBehaviour
    {
        [Serializable]
        public struct Point
        {
            public string x;
            public string y;
        }

        public bool       isEditorMode;
        public GameObject m_Point;

        public Transform[] m_Levels;

        private double m_PreviousDistance;

        private double m_Distance;

        private Vector3 m_LastPosition;

        private List<Vector2> m_List;

        private List<Vector2> m_AllPoints;

        private int index = 1;

        private float m_Slots;

        public double value = 0.75;

        private double m_DistanceToLevel;
        private double m_LastDistanceToLevel;
        private int    LeftIndex;
        private int    RightIndex;
        private int    step;

        private TextAsset       m_TextAsset;
        List<Point>             pointsList;
        List<int>               countList;

        public Transform       parent;

        private GameObject obj;

        private void Awake()
        {
            if(isEditorMode)
            {
                m_List      = new List<Vector2>();
                m_AllPoints = new List<Vector2>();
                countList   = new List<int>();
                transform.position = m_Levels[(index - 1)].position;
                // Seeding m_LastPosition with the start position stops the first frame from adding a
                // jump to m_Distance.
                m_LastPosition     = transform.position;
                transform.FollowPath("First",1,FollowType.Once,FollowDirection.Forward).Log(true);
            }
            else
            {
                gameObject.GetComponent<SpriteRenderer>().enabled = false;
                Load();
            }
        }

        /// <summary>
        /// Planar distance: passing a Vector3 drops z, so height never adds to the path length.
        /// </summary>
        private double Distance(Vector2 a, Vector2 b)
        {
            return Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
        }

        private void Update()
        {
            if (isEditorMode)
            {
                // Sums the length of the path walked since the last level was reached.
                m_Distance += Distance(transform.position, m_LastPosition);
                m_LastPosition = transform.position;
                m_AllPoints.Add(transform.position);
                // Past the last level this value stops changing, so it matches
                // m_LastDistanceToLevel and the segment check below can no longer pass.
                if (index < m_Levels.Length)
                {
                    m_DistanceToLevel = Distance(transform.position, m_Levels[index].position);
                }

                // A segment ends one frame past the closest approach to the next level: within 0.3
                // of it, with the distance growing again. m_LastDistanceToLevel holds the previous
                // frame's distance.
                if (m_DistanceToLevel < .3 && m_DistanceToLevel > m_LastDistanceToLevel)
                {
                    // Slots are based on path length, not frame count. For example, 8.1 / 0.75 =
                    // 10.8, which rounds to 11, and the cap drops it to 10.
                    m_Slots = Mathf.RoundToInt((float) (m_Distance / value));
                    if (m_Slots > 8)
                    {
                        m_Slots--;
                    }
                    // Frames between neighbouring dots. m_Slots is a float, so this division is not
                    // truncated before rounding.
                    step = Mathf.RoundToInt(m_AllPoints.Count / m_Slots);
                    // The two slots at the segment ends sit on the level markers, so they get no
                    // dot.
                    m_Slots -= 2;
                    // One count per segment, in level order; Load sums these to find where each
                    // level's dots start in the saved list.
                    countList.Add((int)m_Slots);

                    List<int> indices = new List<int>();
                    Debug.Log(m_Slots);
                    // With an even m_Slots, dots straddle the middle frame, half a step either side.
                    // For 200 frames, m_Slots = 8 and step = 20, the indices are 30, 50, 70, 90, 110,
                    // 130, 150 and 170.
                    if (m_Slots % 2 == 0)
                    {
                        LeftIndex  = m_AllPoints.Count / 2 - step / 2;
                        RightIndex = m_AllPoints.Count / 2 + step / 2;
                        for (int i = 0; i < m_Slots / 2; i++)
                        {
                            indices.Add(LeftIndex);
                            LeftIndex -= step;
                        }

                        // Reversing puts the left-hand dots in travel order ahead of the
                        // right-hand ones, so m_List stays ordered along the path.
                        indices.Reverse();

                        for (int i = 0; i < m_Slots / 2; i++)
                        {
                            indices.Add(RightIndex);
                            RightIndex += step;
                        }

                        for (int i = 0; i < indices.Count; i++)
                        {
                            // m_List keeps growing across segments; Save writes it as one list in
                            // the order countList describes.
                            m_List.Add(m_AllPoints[indices[i]]);
                            Instantiate(m_Point, m_AllPoints[indices[i]], Quaternion.identity);
                        }
                    }
                    else
                    {
                        // With an odd m_Slots, one dot sits on the middle frame. Because m_Slots is a
                        // float, m_Slots / 2 is not truncated, so for m_Slots = 7 each loop runs 3
                        // times, giving 7 dots.
                        LeftIndex = m_AllPoints.Count / 2;
                        indices.Add(LeftIndex);
                        RightIndex = LeftIndex + step;
                        LeftIndex  -= step;
                        for (int i = 1; i < m_Slots / 2; i++)
                        {
                            indices.Add(LeftIndex);
                            LeftIndex -= step;
                        }

                        indices.Reverse();
                        for (int i = 1; i < m_Slots / 2; i++)
                        {
                            indices.Add(RightIndex);
                            RightIndex += step;
                        }

                        for (int i = 0; i < indices.Count; i++)
                        {
                            m_List.Add(m_AllPoints[indices[i]]);
                            Instantiate(m_Point, m_AllPoints[indices[i]], Quaternion.identity);
                        }
                    }

                    index++;
                    m_Distance  = 0;
                    // Only the frame log restarts; m_LastPosition carries on, so the next
                    // segment's length is measured from the current spot.
                    m_AllPoints = new List<Vector2>();
                }

                m_LastDistanceToLevel = m_DistanceToLevel;
            }
        }

        private void OnGUI()
        {
            if (isEditorMode) 
            {
                if (GUI.Button(new Rect(40, 40, 100, 100), "Save"))
                {
                    Save();
                }
            } 
        }

        /// <summary>
        /// Dots are stored flat, so a level's dots start at the sum of the counts before it.
        /// </summary>
        private void Load()
        {
            m_TextAsset = Resources.Load("Points", typeof(TextAsset)) as TextAsset;
            if (m_TextAsset == null)
            {
                Debug.LogWarning("No file \"Sweets\" found");
                return;
            }
            pointsList = JsonMapper.ToObject<List<Point>>(m_TextAsset.text);
            m_TextAsset = Resources.Load("Counts", typeof(TextAsset)) as TextAsset;
            countList = JsonMapper.ToObject<List<int>>(m_TextAsset.text);

            int start = 0;

            int end;

            // From level 36 on, every recorded segment is treated as done.
            if (DataScript.Instance.m_CurrentLevel > 35)
            {
                end = countList.Count;
            }
            else
            {
                end = DataScript.Instance.m_CurrentLevel-1;
            }

            // For example, with counts [5, 6, 7] and level 3, end is 2 and start is 11.
            for (int i = 0; i < end; i++)
            {
                start += countList[i];
            }
            // The newest completed level is held back for animation. In the example above, start
            // drops to 5 and Draw reveals dots 5 to 10.
            if(DataScript.Instance.isDrawPoints)
            {
                start -= countList[end-1];
                StartCoroutine(Draw(end-1,start));
            }
            for (int i = 0; i < start; i++)
            {
                // Saved coordinates are strings, parsed with Convert.ToSingle under the current
                // culture, the same culture float.ToString used in Save.
                obj = Instantiate(m_Point, new Vector3(Convert.ToSingle(pointsList[i].x), Convert.ToSingle(pointsList[i].y), 0),
                                  Quaternion.identity);
                obj.transform.SetParent(parent);
            }
        }
       
        private IEnumerator Draw(int _index,int _start)
        {
            // count is one past the last dot of the level being revealed.
            int count = _start + countList[_index];
            int i = _start;
            yield return new WaitForSeconds(0.2f);
            // Cleared right away so a later Load shows this level's dots at once instead of
            // animating them again.
            DataScript.Instance.isDrawPoints = false;
            while (i < count)
            {
                // One dot appears every 0.75 seconds, each parented like the ones placed at once.
                yield return new WaitForSeconds(0.75f);
                obj = Instantiate(m_Point, new Vector3(Convert.ToSingle(pointsList[i].x), Convert.ToSingle(pointsList[i].y), 0),
                                  Quaternion.identity);
                obj.transform.SetParent(parent);
                i++;
            }
            yield return new WaitForSeconds(0.5f);
            MapController.Instance.AnimationForCurrentLevel();
        }

        private void Save()
        {
            Debug.Log(m_List.Count);
              List<Point> Points = new List<Point>();
            
            for (int i = 0; i < m_List.Count; i++)
            {
                Point point = new Point();
                point.x = m_List[i].x.ToString();
                point.y = m_List[i].y.ToString();

                Points.Add(point);
            }

             // The files land in the project's Resources folder, which is where Load's
             // Resources.Load("Points") and Resources.Load("Counts") read them as text assets.
             File.WriteAllText(Application.dataPath + "/Resources/Points.txt", JsonMapper.ToJson(Points));

           File.WriteAllText(Application.dataPath + "/Resources/Counts.txt", JsonMapper.ToJson(countList));
        }
    }
}
