/*
 * Gives a lazily created singleton per type argument whose string indexer fetches events from
 * MgEventSystem; assignments through the indexer are ignored.
 */
using UnityEngine;

public class MgEvents<T>
{
	private static MgEvents<T> _instance =  null;
	public MgEvents()
	{
	}
	public static MgEvents<T> instance{
		get{
			if( _instance == null )
			{
				_instance = new MgEvents<T>();
			}
			
			return _instance;
		}
	}

	public T this[string name]
	{
		
		get	{  
			return MgEventSystem.GetEvent<T>(name); 
		}
		set	{ 
			
		}
	}	
}
