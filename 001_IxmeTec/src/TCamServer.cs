using System;
using FM.Digy;

namespace IxmeTec
{//класс разбора посылки передаваемой из квадриката на сервер
    public class TCamServer
    {
        public uint ser_num = 0;//серийный номер камеры
        public byte addr_cam = 0;//индекс камеры
        public DateTime time_32;//часы
        public ushort num_shot = 0;//порядковый номер капчуры в памяти
        public uint size = 0;//длина фотографии
        public uint page_addr = 0;//адрес страницы памяти на чтение фотографии
        public ushort page_size = 0;//размер страницы
        /// <summary>
        /// Reads a little-endian record of 21 bytes from start: serial(4), camera(1), packed
        /// time(4), shot number(2), size(4), page address(4), page size(2).
        /// </summary>
        public TCamServer(byte[] data, int start)
        {
            //serial_num
            ser_num = (FM.Digy.ByteConverter.getUintFromLI(data, start));
            //addr_cam
            addr_cam = data[start + 4];
            //time_32 часы
            uint Tm = FM.Digy.ByteConverter.getUintFromLI(data, start + 5);//часы
            // The time is packed: year in bits 25+ (stored minus 20, then 2000 added, so 40 gives
            // 2020), month in 21..24, day in 16..20, hour in 11..15, minute in 5..10, and
            // seconds/2 in 0..4. Invalid fields throw from the DateTime constructor.
            time_32 = new DateTime((int)((Tm >> 25) - 20 + 2000), (int)((Tm >> 21) & 0x0F), (int)((Tm >> 16) & 0x1F), (int)((Tm >> 11) & 0x1F),
                (int)((Tm >> 5) & 0x3F), (int)((Tm & 0x1F) << 1));
            //num_shot 
            num_shot = FM.Digy.ByteConverter.getUshortFromLI(data, start + 9);
            //size
            size = FM.Digy.ByteConverter.getUintFromLI(data, start + 11);
            //page_addr
            page_addr = FM.Digy.ByteConverter.getUintFromLI(data, start + 15);
            //page_size
            page_size = FM.Digy.ByteConverter.getUshortFromLI(data, start + 19);
        }
    }
}
