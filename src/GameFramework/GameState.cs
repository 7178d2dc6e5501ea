/*
 * Base for game states: a fixed name plus abstract hooks for begin, per-frame update, GUI drawing,
 * end, suspend and resume.
 */
using UnityEngine;
namespace GameFramework{
    public abstract class GameState
    {
        public string name{ get; private set;}
        public GameState (string name)
        {
            this.name = name;
        }
	    public abstract void begin();
        public abstract void update();
        public abstract void onGUI();
        public abstract void end();
        public abstract void suspend();
	    public abstract void resume();


	}
}
