/*
 * Runs named timers that the owner polls by calling update, for example once per frame. Each
 * Schedule waits its delay from the moment it was added, fires its handler once at once and then
 * again whenever the interval has passed, and counts its runs. update removes finished schedules
 * only after looping over all of them, because a Dictionary must not change while it is being
 * enumerated.
 */
using System.Collections.Generic;
using System;

namespace GameFramework
{
	public class TimeScheduleSystem {
		
		/// <summary>
		/// With this value as times a schedule never counts as finished, so only removeSchedule
		/// takes it out.
		/// </summary>
		public static int UNLIMITED_TIME = -1; 
		
		public delegate void UpdateScheduleDelegate(string scheName, long intervalSec, int currentTimes);
		
		private Dictionary<string, Schedule> schedules;
		
		private class Schedule {
			
			/// <summary>
			/// A DateTime tick is 100 ns, so there are 10,000,000 ticks per second.
			/// </summary>
			const long ONE_SECOND_TOTAL_TICKS = 10000000L;
			
			public string name { get; private set;}
			
			private long intervalSec;
			private long delayTimeSec;
			
			private DateTime startTime;
			
			private int totalTimes;
			private int currentTimes;
			
			private DateTime lastTime;
			

			private UpdateScheduleDelegate updateScheduleHandler;
			
			
			public Schedule(string name, long intervalSec, long delayTimeSec, int times, UpdateScheduleDelegate updateScheduleHandler) {
				this.name = name;
				this.intervalSec = intervalSec;
				this.totalTimes = times;
				this.delayTimeSec = delayTimeSec;
				this.updateScheduleHandler = updateScheduleHandler;
				
				startTime = DateTime.Now;
				lastTime = startTime;
			}
			
			/// <summary>
			/// Example: interval 2, delay 1, times 3, added at t=0. A poll at t=0.5 does nothing.
			/// At t=1 the count is 0, so it fires at once (1). It fires again at t=3 (2) and at t=5
			/// (3), and that third firing makes isFinishSchedule true.
			/// </summary>
			public void run(DateTime nowTime) {
				
				if (nowTime.Ticks < startTime.Ticks + delayTimeSec * ONE_SECOND_TOTAL_TICKS) {
					return;
				}
				
				if (totalTimes != TimeScheduleSystem.UNLIMITED_TIME && currentTimes > totalTimes) {
					return;
				}
				
				// Timing counts from the poll that last fired, not from a fixed grid, so a late
				// poll pushes back every later firing.
				if (currentTimes == 0 || nowTime.Ticks - lastTime.Ticks >= intervalSec * ONE_SECOND_TOTAL_TICKS) {
					currentTimes += 1;
					lastTime = nowTime;
					
					if (this.updateScheduleHandler != null) {
						updateScheduleHandler(name, intervalSec, currentTimes);
					}
				}
				
			}
			
			public bool isFinishSchedule() {
				return currentTimes == totalTimes;
			}
			
		}
		

		public TimeScheduleSystem() {
			schedules = new Dictionary<string, Schedule>();
		}
		
		/// <summary>
		/// A duplicate name is logged and the call is ignored; the existing schedule keeps running.
		/// </summary>
		public void addSchedule(string name, long intervalSec, long delayTime, int times, UpdateScheduleDelegate updateScheduleHandler) {
			
			if (!schedules.ContainsKey(name)) {
				Schedule sche = new Schedule(name, intervalSec, delayTime, times, updateScheduleHandler);
				schedules.Add(name, sche);
			} else {
				 UnityEngine.Debug.Log("Schedule has duplicate name " + name);
			}
			
		}
		
		public void removeSchedule(string name) {
			if (schedules.ContainsKey(name)) {
				schedules.Remove(name);
			}
		}
		
		public void update() {
			
			List<string> removeSchedele = new List<string>();
			DateTime nowTime = DateTime.Now;
			
			foreach(Schedule sc in schedules.Values) {
				sc.run(nowTime);
				
				if (sc.isFinishSchedule()) {
					removeSchedele.Add(sc.name);
				}
			}
			
			foreach(string name in removeSchedele) {
				if (schedules.ContainsKey(name)) {
					schedules.Remove(name);
				}
			}
		}
	
	}
}
