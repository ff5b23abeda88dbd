/*
 * Records a quest area's save state: its plot asset, claimed flag, optional project, reset
 * timestamp and deadline. ES2UserType_QuestData stores the plot and project by asset name and
 * reloads them from Resources when reading.
 */
using UnityEngine;
using ES2Types;

[System.Serializable]
public class QuestData{
	PlotObject m_plotObject;
	public PlotObject plotObject
	{
		get	
		{ 
			return m_plotObject;
		}	
		set 
		{ 
			// The plot can be assigned only once; any later assignment is ignored while a plot is
			// present.
			if(m_plotObject == null)
			{
				m_plotObject = value;
			}
		}
	}
	public bool claimed;


	QuestProject m_project;
	public QuestProject project
	{
		get {
			return m_project;
		}
		set { m_project = value; }
	}

	public long resetDate;

	public int deadline;

	public QuestData(){
		m_plotObject = null;
	}

	public QuestData(QuestArea qa){
		m_plotObject = qa.plotObj;
	}
}


public class ES2UserType_QuestData : ES2Type
{
	public ES2UserType_QuestData() : base(typeof(QuestData)){}

	public override void Write(object obj, ES2Writer writer)
	{
		QuestData ud = (QuestData)obj;
		writer.Write(ud.resetDate);
		writer.Write(ud.deadline);
		writer.Write(ud.claimed);
		writer.Write(ud.plotObject!=null?ud.plotObject.name:string.Empty);
		writer.Write(ud.project!=null?ud.project.name:string.Empty);
	}
	public override object Read(ES2Reader reader)
	{
		QuestData ud = new QuestData();
		Read(reader, ud);
		return ud;
	}
	public override void Read(ES2Reader reader, object c)
	{
		QuestData ud = (QuestData)c;
		ud.resetDate = reader.Read<long>();
		ud.deadline = reader.Read<int>();
		ud.claimed = reader.Read<bool>();
		// The two names are read in the order Write emits them, plot first and then project, each
		// appended to its Resources folder path.
		ud.plotObject = Resources.Load<PlotObject>("ScriptableObjects/Plots/"+reader.Read<string>());
		ud.project = Resources.Load<QuestProject>("ScriptableObjects/AdditionalQuests/"+reader.Read<string>());
	}
}
