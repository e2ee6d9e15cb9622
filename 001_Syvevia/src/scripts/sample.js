common.sample = "DataServiceSample";
