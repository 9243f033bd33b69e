/*
 * Builds five uppercase UUID strings from short codes by keeping the start and end of a base UUID
 * and replacing the characters between them. One constructor uses the built-in default base and
 * the other takes a base from the caller.
 */
using System;

namespace Core.Lorvovan
{
    public class UUID{
        public const string UUID_DEFAULT = "c320df00-7891-11e5-8bcf-feff819cdc9f";
		public const string UUID_CONN_SERVICE = "00001800-0000-1000-8000-00805f9b34fb"; 
		public const string UUID_CONN_CHARACTERISTIC = "00002a04-0000-1000-8000-00805F9B34FB";
		
		public string service;	//	변경하지 않는 UUID, Peripheral을 식별하기 위해서 사용.
		public string data;		//	기기 internal
		public string config;	//	공유
		public string progMain; //	메인프로세서 퍼미션
		public string progSub;	//	서브프로세서 퍼미션.   

		public UUID(string uuidService, string uuidData, string uuidConfig, string uuidProgMain, string uuidProgSub){
			// head is characters 0 to 3 and tail starts at index 8, so each code takes the place
			// of characters 4 to 7. A code that is not four characters long changes the total
			// length.
			string head = UUID_DEFAULT.Substring(0,4);
			string tail = UUID_DEFAULT.Substring(8);	

			this.service	= head + uuidService 	+ tail;
			this.data		= head + uuidData 		+ tail;
			this.config		= head + uuidConfig 	+ tail;
			this.progMain	= head + uuidProgMain 	+ tail;
			this.progSub	= head + uuidProgSub 	+ tail;

			// Upper-casing after the splice makes the base parts and the codes uppercase alike.
			this.service 	= service.ToUpper();
			this.data 		= data.ToUpper();
			this.config 	= config.ToUpper();
			this.progMain 	= progMain.ToUpper();
			this.progSub 	= progSub.ToUpper();
		}

		public UUID(string uuidBase, string uuidService, string uuidData, string uuidConfig, string uuidProgMain, string uuidProgSub){
			// uuidBase must be at least 8 characters long, or Substring(8) throws
			// ArgumentOutOfRangeException.
			string head = uuidBase.Substring(0,4);
			string tail = uuidBase.Substring(8);	

			this.service	= head + uuidService 	+ tail;
			this.data		= head + uuidData 		+ tail;
			this.config		= head + uuidConfig 	+ tail;
			this.progMain	= head + uuidProgMain 	+ tail;
			this.progSub	= head + uuidProgSub 	+ tail;

			this.service 	= service.ToUpper();
			this.data 		= data.ToUpper();
			this.config 	= config.ToUpper();
			this.progMain 	= progMain.ToUpper();
			this.progSub 	= progSub.ToUpper();
		}
    }
}
