syvevia.page = "DataServiceSample";
