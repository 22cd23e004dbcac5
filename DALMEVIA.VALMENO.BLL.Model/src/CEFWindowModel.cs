/*
 * Describes windows by address, width, height and an integer position, and wraps a list of them
 * with a message and a code in a response object.
 */
using System;
using System.Collections.Generic;

namespace DALMEVIA.VALMENO.BLL.Model
{
    public class CEFWindowModel
    {
        public String address;
        public int width;
        public int height;
        public int position;
    }

    public class CEFWindowRspModel
    {
        public String msg;
        public List<CEFWindowModel> data;
        public String code;

    }
}
