<html>
<head>
<title>fenvozo administration - Computer</title>
<link rel="stylesheet" href="/docs/admin.css">
</head>
<body>
<h1>Computer</h1>
<form method="post" action="/admin">
<input type="hidden" name="form" value="computer_entry">
<div class="error">%error_message%</div>
<input type="hidden" name="key" value="%key%">
<table class="fields">
<tr><td>Computer</td><td><input type="text" name="computer" value="%computer%" size="40"></td></tr>
<tr><td>Type</td><td><label><input type="radio" name="type" value="hostname" %type_host_name%> host name</label> <label><input type="radio" name="type" value="ip_address" %type_ip_address%> IP address</label> <label><input type="radio" name="type" value="ip_range" %type_ip_range%> IP range (from-to)</label></td></tr>
</table>
<p>
<input type="submit" name="action" value="OK">
<input type="submit" name="action" value="Cancel">
<input type="submit" name="action" value="Help">
</p>
</form>
</body>
</html>
