/*
 * Wraps a list of DTaskData as one object for XML serialization. The list starts out empty, and
 * the public property can replace it.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Setup
{
    public class DTaskDataList
    {
        [XmlArrayItem("TaskList", typeof(Setup.DTaskData))]
        private List<DTaskData> m_TaskDataList;

        public DTaskDataList()
        {
            m_TaskDataList = new List<DTaskData>();
        }

        public List<DTaskData> TaskDataList
        {
            get
            {
                return m_TaskDataList;
            }
            set
            {
                this.m_TaskDataList = value;
            }
        }
    }

}
